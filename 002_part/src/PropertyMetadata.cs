/*
 * Holds the settings of one property (name, types, order, format, validator, editors, filters,
 * nullable display options and a change handler), mostly as plain get/set pairs. Setting the name
 * also records whether it passes NameValidation, and WriteName later uses that flag to pick how
 * the name goes to a BsonWriterBase. One value slot is shared by an explicitly set raw value and a
 * lazily built default from the source type. valueSet and defaultValueEvaluated decide which of
 * the two it holds.
 */
using System;

internal sealed class PropertyMetadata
{
    /// <summary>
    /// Null means no mode was set; GetMode then returns the enum default and HasMode returns false.
    /// </summary>
    internal BindingMode? mode;
    /// <summary>
    /// Set by SetRawValue and cleared nowhere in this class, so it stops GetDefaultValue from
    /// overwriting the value.
    /// </summary>
    internal bool valueSet;
    /// <summary>
    /// Holds either the raw value or the cached default, whichever was stored last.
    /// </summary>
    private object value;
    /// <summary>
    /// Cleared when the source type changes, so the next GetDefaultValue rebuilds the default for
    /// the new type.
    /// </summary>
    private bool defaultValueEvaluated;
    private string name;
    /// <summary>
    /// Cached result of name validation, refreshed on every SetName.
    /// </summary>
    internal bool nameIsInvalid;
    private Type type;
    private ValueBinder binder;
    private Type dataType;
    private int? order;
    private string format;
    private ValueValidator validator;
    private TemplateBase template;
    private ValueConverter editor;
    private bool isReadOnly;
    private bool isRequired;
    private bool isHidden;
    private bool isFrozen;
    private bool? flag;
    private CategoryKind? category;
    private LayoutKind? layout;
    private ScopeKind? scope;
    private DisplayKind? kind;
    private PresentationKind? presentation;
    private Predicate<object> filter;
    private Predicate<object> enabledFilter;
    private Predicate<object> readOnlyFilter;
    private Action<object, object> changedHandler;
    private ValueConverter secondaryEditor;
    private bool? secondaryFlag;
    private PresentationKind? secondaryPresentation;
    private ScopeKind? secondaryScope;

    public PropertyMetadata()
    {
    }

    internal ValueBinder GetBinder()
    {
        return binder;
    }

    internal void SetBinder(ValueBinder value)
    {
        binder = value;
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string value)
    {
        name = value;
        // Validity is computed here once, so WriteName can read the flag instead of checking the
        // name again.
        nameIsInvalid = !NameValidation.qnr(name, NameValidation.qnp);
    }

    public Type GetDataType()
    {
        return dataType;
    }

    public void SetDataType(Type value)
    {
        dataType = value;
    }

    public int? GetOrder()
    {
        return order;
    }

    public void SetOrder(int? value)
    {
        order = value;
    }

    public string GetFormat()
    {
        return format;
    }

    public void SetFormat(string value)
    {
        format = value;
    }

    public ValueValidator GetValidator()
    {
        return validator;
    }

    public void SetValidator(ValueValidator value)
    {
        validator = value;
    }

    public TemplateBase GetTemplate()
    {
        return template;
    }

    public void SetTemplate(TemplateBase value)
    {
        template = value;
    }

    public Type GetSourceType()
    {
        return type;
    }

    public void SetSourceType(Type value)
    {
        // Only a real change resets the cached-default flag, so setting the same type keeps the
        // cached default.
        if (type != value)
        {
            type = value;
            defaultValueEvaluated = false;
        }
    }

    public ValueConverter GetEditor()
    {
        return editor;
    }

    public void SetEditor(ValueConverter value)
    {
        editor = value;
    }

    /// <summary>
    /// Shares the editor slot, so setting either the default editor or the editor replaces both.
    /// </summary>
    public ValueConverter GetDefaultEditor()
    {
        return GetEditor();
    }

    public void SetDefaultEditor(ValueConverter value)
    {
        SetEditor(value);
    }

    public bool GetIsReadOnly()
    {
        return isReadOnly;
    }

    public void SetIsReadOnly(bool value)
    {
        isReadOnly = value;
    }

    public bool GetIsRequired()
    {
        return isRequired;
    }

    public void SetIsRequired(bool value)
    {
        isRequired = value;
    }

    public bool GetIsHidden()
    {
        return isHidden;
    }

    public void SetIsHidden(bool value)
    {
        isHidden = value;
    }

    public bool GetIsFrozen()
    {
        return isFrozen;
    }

    public void SetIsFrozen(bool value)
    {
        isFrozen = value;
    }

    /// <summary>
    /// Returns null until SetRawValue runs, even when GetDefaultValue has cached a default in the
    /// same field.
    /// </summary>
    public object GetRawValue()
    {
        if (!valueSet)
        {
            return null;
        }
        return this.value;
    }

    public void SetRawValue(object value)
    {
        valueSet = true;
        this.value = value;
    }

    /// <summary>
    /// A null source type gives null even if a raw value was set.
    /// </summary>
    internal object GetDefaultValue()
    {
        if (type == null)
        {
            return null;
        }
        // A set raw value wins over the default. Otherwise TypeConstructors.qco builds the default
        // once and it stays cached until the source type changes.
        if (!valueSet && !defaultValueEvaluated)
        {
            this.value = TypeConstructors.qco(GetSourceType());
            defaultValueEvaluated = true;
        }
        return this.value;
    }

    public BindingMode GetMode()
    {
        return mode.GetValueOrDefault();
    }

    public void SetMode(BindingMode value)
    {
        mode = value;
    }

    public bool HasMode()
    {
        return mode.HasValue;
    }

    public bool? GetFlag()
    {
        return flag;
    }

    public void SetFlag(bool? value)
    {
        flag = value;
    }

    public CategoryKind? GetCategory()
    {
        return category;
    }

    public void SetCategory(CategoryKind? value)
    {
        category = value;
    }

    public LayoutKind? GetLayout()
    {
        return layout;
    }

    public void SetLayout(LayoutKind? value)
    {
        layout = value;
    }

    public ScopeKind? GetScope()
    {
        return scope;
    }

    public void SetScope(ScopeKind? value)
    {
        scope = value;
    }

    public DisplayKind? GetKind()
    {
        return kind;
    }

    public void SetKind(DisplayKind? value)
    {
        kind = value;
    }

    public PresentationKind? GetPresentation()
    {
        return presentation;
    }

    public void SetPresentation(PresentationKind? value)
    {
        presentation = value;
    }

    public Predicate<object> GetFilter()
    {
        return filter;
    }

    public void SetFilter(Predicate<object> value)
    {
        filter = value;
    }

    public Predicate<object> GetEnabledFilter()
    {
        return enabledFilter;
    }

    public void SetEnabledFilter(Predicate<object> value)
    {
        enabledFilter = value;
    }

    public Predicate<object> GetReadOnlyFilter()
    {
        return readOnlyFilter;
    }

    public void SetReadOnlyFilter(Predicate<object> value)
    {
        readOnlyFilter = value;
    }

    public Action<object, object> GetChangedHandler()
    {
        return changedHandler;
    }

    public void SetChangedHandler(Action<object, object> value)
    {
        changedHandler = value;
    }

    /// <summary>
    /// Returns the name, so the result is null when no name has been set.
    /// </summary>
    public override string ToString()
    {
        return GetName();
    }

    public ValueConverter GetSecondaryEditor()
    {
        return secondaryEditor;
    }

    public void SetSecondaryEditor(ValueConverter value)
    {
        secondaryEditor = value;
    }

    public bool? GetSecondaryFlag()
    {
        return secondaryFlag;
    }

    public void SetSecondaryFlag(bool? value)
    {
        secondaryFlag = value;
    }

    public PresentationKind? GetSecondaryPresentation()
    {
        return secondaryPresentation;
    }

    public void SetSecondaryPresentation(PresentationKind? value)
    {
        secondaryPresentation = value;
    }

    public ScopeKind? GetSecondaryScope()
    {
        return secondaryScope;
    }

    public void SetSecondaryScope(ScopeKind? value)
    {
        secondaryScope = value;
    }

    /// <summary>
    /// The cached flag picks the writer call: an invalid name passes an extra false argument, and a
    /// valid one uses the single-argument form.
    /// </summary>
    internal void WriteName(BsonWriterBase writer)
    {
        if (nameIsInvalid)
        {
            writer.__n46c3e0f49dd5ce3418e91401(GetName(), false);
            return;
        }
        writer.__n46c3e0f49dd5ce3418e91401(GetName());
    }
}
