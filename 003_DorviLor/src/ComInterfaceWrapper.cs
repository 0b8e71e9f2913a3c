/*
 * Exposes a managed factory to native code as an unmanaged stdcall function pointer, and keeps a
 * text description of the wrapped interface. The constructor records the interface type and its
 * id, wraps CreateNotifier in a delegate and publishes that delegate's function pointer. It then
 * gathers the type's properties and builds the description tree. When native code calls through
 * the pointer, CreateNotifier asks the target for a notifier, returns its interface pointer
 * through the out parameter and maps any exception to a result code. Describe renders the
 * FormatNode tree held in rootNode, where FormattedElement nodes print a name, attributes and
 * nested children.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

internal sealed partial class ComInterfaceWrapper
{
    private Type interfaceType;
    /// <summary>
    /// Kept in a field for the wrapper's whole life so the garbage collector cannot reclaim the
    /// delegate while native code still holds the function pointer made from it; the pointer by
    /// itself does not keep the delegate alive.
    /// </summary>
    private NativeInvokeDelegate invokeDelegate;
    private RootNode rootNode;
    private Guid interfaceId;
    private NotifierFactory target;
    private IntPtr functionPointer;
    /// <summary>
    /// Filled once in the constructor and sorted by each property's declared order; GetProperties
    /// hands out this same array.
    /// </summary>
    private PropertyMetadata[] properties;

    /// <summary>
    /// Takes the interface id from GuidHelper.GetGuid for the type and chains to the full
    /// constructor.
    /// </summary>
    public ComInterfaceWrapper(NotifierFactory target, Type interfaceType)
        : this(target, interfaceType, GuidHelper.GetGuid(interfaceType))
    {
    }

    public ComInterfaceWrapper(NotifierFactory target, Type interfaceType, Guid interfaceId)
    {
        // Must be set before CollectProperties runs, because that method enumerates this type's
        // declared properties.
        this.interfaceType = interfaceType;
        SetInterfaceId(interfaceId);
        SetTarget(target);
        // The delegate is created and stored before its function pointer is taken, so the pointer
        // always refers to a delegate that the field keeps reachable.
        invokeDelegate = new NativeInvokeDelegate(CreateNotifier);
        SetFunctionPointer(Marshal.GetFunctionPointerForDelegate(invokeDelegate));
        CollectProperties();
        BuildDescription();
    }

    public Guid GetInterfaceId()
    {
        return interfaceId;
    }

    private void SetInterfaceId(Guid id)
    {
        interfaceId = id;
    }

    public NotifierFactory GetTarget()
    {
        return target;
    }

    private void SetTarget(NotifierFactory value)
    {
        target = value;
    }

    public IntPtr GetFunctionPointer()
    {
        return functionPointer;
    }

    private void SetFunctionPointer(IntPtr pointer)
    {
        functionPointer = pointer;
    }

    public PropertyMetadata[] GetProperties()
    {
        return properties;
    }

    private void SetProperties(PropertyMetadata[] value)
    {
        properties = value;
    }

    public string Describe()
    {
        return string.Format(ObfuscatedStringCache.GetString(667319953), rootNode.Format(FormatOptions.None));
    }

    private void CollectProperties()
    {
        List<PropertyMetadata> list = new List<PropertyMetadata>();
        // Only properties declared on the type itself are visited; inherited ones are not
        // included.
        foreach (PropertyInfo property in interfaceType.GetTypeInfo().DeclaredProperties)
        {
            // PropertyMetadata.Create may return null for a property it does not accept, and such
            // properties are left out of the list.
            PropertyMetadata metadata = PropertyMetadata.Create(interfaceType, property);
            if (metadata != null)
            {
                list.Add(metadata);
            }
        }
        // List.Sort is not stable, so properties with equal order values may come out in any
        // relative order.
        list.Sort((x, y) => x.GetInfo().GetOrder().CompareTo(y.GetInfo().GetOrder()));
        SetProperties(list.ToArray());
    }

    /// <summary>
    /// Builds one named element carrying name and type attributes; the description attribute is
    /// added only when one is given, so a null description is omitted rather than printed as empty.
    /// </summary>
    private static FormattedElement CreateElement(string name, string type, string description)
    {
        FormattedElement element = new FormattedElement(ObfuscatedStringCache.GetString(667319986));
        element.AddAttribute(ObfuscatedStringCache.GetString(667365333), name);
        element.AddAttribute(ObfuscatedStringCache.GetString(667320001), type);
        if (description != null)
        {
            element.AddAttribute(ObfuscatedStringCache.GetString(667404697), description);
        }
        return element;
    }

    /// <summary>
    /// Runs as the unmanaged callback on the native caller's thread. Exceptions must not cross back
    /// into native code, so every failure is turned into an integer result here.
    /// </summary>
    private int CreateNotifier(out IntPtr pointer)
    {
        // Cleared first so the out pointer is zero on every failure path, including the case where
        // the notifier is created but getting its interface pointer throws.
        pointer = IntPtr.Zero;
        try
        {
            INativeNotifier notifier = GetTarget().Invoke();
            pointer = NativeInterop.GetInterfacePointer(notifier);
        }
        catch (ResultException ex)
        {
            // A ResultException carries its own code, which is passed back as its HRESULT.
            return ex.GetResultCode().ToHResult();
        }
        catch (Exception)
        {
            // Any other exception collapses into the generic failure code.
            return ResultCode.Fail.GetCode();
        }
        return ResultCode.Ok.ToHResult();
    }

    private sealed class FormattedElement : FormatNode
    {
        private string name;
        private List<NameValuePair> attributes = new List<NameValuePair>();

        public FormattedElement()
        {
        }

        public FormattedElement(string name)
        {
            SetName(name);
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public void AddAttribute(string attributeName, object value)
        {
            attributes.Add(new NameValuePair(attributeName, value));
        }

        /// <summary>
        /// Writes the opening with the element name, then each attribute preceded by one space.
        /// With children, it ends the opening line, renders the children in order through the base
        /// class and writes a closing line that names the element again. Without children, a single
        /// terminator line is written instead, so a leaf element takes one line.
        /// </summary>
        protected override void AppendTo(StringBuilder builder)
        {
            builder.AppendFormat(ObfuscatedStringCache.GetString(667319896), GetName());
            if (attributes.Count > 0)
            {
                foreach (NameValuePair attribute in attributes)
                {
                    builder.Append(' ');
                    attribute.AppendTo(builder);
                }
            }
            if (HasChildren())
            {
                builder.AppendLine(ObfuscatedStringCache.GetString(667319907));
                base.AppendTo(builder);
                builder.AppendFormat(ObfuscatedStringCache.GetString(667319915), GetName());
                builder.AppendLine();
                return;
            }
            builder.AppendLine(ObfuscatedStringCache.GetString(667319928));
        }
    }

    /// <summary>
    /// Base of the description tree: a plain node renders only its children, depth first and in the
    /// order they were added.
    /// </summary>
    private class FormatNode
    {
        private List<FormatNode> children = new List<FormatNode>();

        public FormatNode()
        {
        }

        public bool HasChildren()
        {
            return children.Count > 0;
        }

        public IEnumerable<FormatNode> GetChildren()
        {
            return children;
        }

        public void AddChild(FormatNode child)
        {
            children.Add(child);
        }

        public override string ToString()
        {
            return Format(FormatOptions.None);
        }

        /// <summary>
        /// Builds a new StringBuilder on each call, so every call renders the whole tree again from
        /// scratch.
        /// </summary>
        public string Format(FormatOptions options)
        {
            StringBuilder builder = new StringBuilder();
            AppendTo(builder);
            return builder.ToString();
        }

        protected virtual void AppendTo(StringBuilder builder)
        {
            foreach (FormatNode child in GetChildren())
            {
                child.AppendTo(builder);
            }
        }
    }

    private sealed class NameValuePair
    {
        private string name;
        private object value;

        public NameValuePair()
        {
        }

        public NameValuePair(string name, object value)
        {
            SetName(name);
            SetValue(value);
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string newName)
        {
            name = newName;
        }

        public object GetValue()
        {
            return value;
        }

        public void SetValue(object newValue)
        {
            value = newValue;
        }

        public void AppendTo(StringBuilder builder)
        {
            // Formats name and value into one token; string.Format renders a null value as empty
            // text.
            builder.AppendFormat(ObfuscatedStringCache.GetString(667319937), GetName(), GetValue());
        }
    }

    private sealed class RootNode : FormatNode
    {
        public RootNode()
        {
        }
    }

    /// <summary>
    /// Stdcall signature matching the native callback: an int result code plus an out pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int NativeInvokeDelegate(out IntPtr result);
}
