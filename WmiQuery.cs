/// <summary>
/// Runs WMI select queries against one ManagementScope, which the static constructor creates and
/// connects on first use of the class. A failure there surfaces as a TypeInitializationException.
/// QueryFirst returns the first matching object or null, and QueryAll returns every match in a list
/// that is empty when nothing matches.
/// </summary>
internal static class WmiQuery
{
	private static System.Management.ManagementScope scope;

	static WmiQuery()
	{
		scope = new System.Management.ManagementScope(StringTable.nlv(429755960));
		scope.Connect();
	}

	public static System.Management.ManagementObject QueryFirst(string queryText)
	{
		System.Management.SelectQuery query = new System.Management.SelectQuery(queryText);
		using (System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(scope, query))
		using (System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
		{
			// When Count is zero, the method skips the loop and returns null.
			if (managementObjectCollection.Count >= 1)
			{
				foreach (System.Management.ManagementBaseObject managementBaseObject in managementObjectCollection)
				{
					System.Management.ManagementObject result = (System.Management.ManagementObject)managementBaseObject;
					// Returning from inside the loop still runs both using blocks, which dispose
					// the searcher and the collection.
					return result;
				}
			}
		}
		return null;
	}

	internal static System.Collections.Generic.List<System.Management.ManagementObject> QueryAll(string queryText)
	{
		System.Management.SelectQuery query = new System.Management.SelectQuery(queryText);
		System.Collections.Generic.List<System.Management.ManagementObject> result = new System.Collections.Generic.List<System.Management.ManagementObject>();
		using (System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher(scope, query))
		using (System.Management.ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
		{
			// Each result is cast to ManagementObject and added in the order the collection yields
			// it.
			foreach (System.Management.ManagementBaseObject managementBaseObject in managementObjectCollection)
			{
				System.Management.ManagementObject managementObject = (System.Management.ManagementObject)managementBaseObject;
				result.Add(managementObject);
			}
		}
		return result;
	}
}
