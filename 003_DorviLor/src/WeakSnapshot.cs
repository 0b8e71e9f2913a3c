/*
 * Records a creation time, a label and a weak reference to a NativeObjectBase2, so a snapshot
 * never keeps its object alive. ToString produces one formatted line while the object still exists
 * and an empty string once it has been collected.
 */
using System;
using System.Globalization;

internal sealed class WeakSnapshot
{
	private DateTime createdAt;
	private WeakReference owner;
	private string label;
	public WeakSnapshot (DateTime time, NativeObjectBase2 obj, string msg)
	{
		SetCreatedAt (time);
		// The true argument tracks resurrection, so the reference keeps its target through
		// finalization.
		SetOwner (new WeakReference (obj, true));
		SetLabel (msg);
	}
	public DateTime CreatedAt ()
	{
		return createdAt;
	}
	private void SetCreatedAt (DateTime value)
	{
		createdAt = value;
	}
	public WeakReference Owner ()
	{
		return owner;
	}
	private void SetOwner (WeakReference value)
	{
		owner = value;
	}
	public string Label ()
	{
		return label;
	}
	private void SetLabel (string value)
	{
		label = value;
	}
	public bool IsOwnerAlive ()
	{
		return Owner ().IsAlive;
	}
	public override string ToString ()
	{
		NativeObjectBase2 obj = Owner ().Target as NativeObjectBase2;
		if (obj == null)
		{
			return string.Empty;
		}
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder ();
		stringBuilder.AppendFormat (CultureInfo.InvariantCulture, ObfuscatedStringCache.GetString (667319650), new object[]
		{
			((IntPtr)obj.GetHandle ()).ToInt64 (),
			obj.GetType ().FullName,
			this.CreatedAt (),
			this.Label ()
		}).AppendLine ();
		return stringBuilder.ToString ();
	}
}
