/*
 * Two-way binding between a Unity Dropdown and a bound value. Start picks the handling once, from
 * the Type the step chain reports. An int maps to the option index, and an enum maps to the member
 * whose numeric value is that index. Any other type must implement IItem and is chosen from a list
 * read from a sibling FSMBindingSource. In object mode the options are rebuilt from that list on
 * every update, an optional IFilter can hide items, and option indices count only the items the
 * filter keeps. User selections go back through SetBindingSource.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[AddComponentMenu("RenraTo/FSM/Dropdown binding")]
[RequireComponent(typeof(Dropdown))]
public class FSMDropdownBinding : FSMDataBindingBase {

    /// <summary>
    /// Implemented by the component assigned to filterContainer to hide list items. It also
    /// receives the whole list.
    /// </summary>
    public interface IFilter
    {
        bool ShouldInclude(object item, IList itemList);
    }
    /// <summary>
    /// Required of bound objects in object mode. It supplies each option's label and icon.
    /// </summary>
    public interface IItem
    {
        string GetName();
        Sprite GetIcon();
    }

    enum bindingMode
    {
        Unknown,
        IntMode,
        EnumMode,
        ObjectMode
    }

    bindingMode mode = bindingMode.Unknown;

    Dropdown dropdown;
    Type boundType;
    IList listSource;
    /// <summary>
    /// Used as the filter only if it implements IFilter, which RefreshObjectList checks.
    /// </summary>
    public Component filterContainer;
    IFilter filter;

    void Start()
    {
        dropdown = GetComponent<Dropdown>();
        dropdown.onValueChanged.AddListener(DropdownValueChanged);

        // Requires the chain to end in a step that reports a Type. Any other result leaves mode
        // Unknown.
        var source = GetBindingSourceOrType();

        if (source is Type)
        {
            boundType = (Type)source;
            if (boundType.IsEnum)
                mode = bindingMode.EnumMode;
            else if (boundType == typeof(System.Int32))
                mode = bindingMode.IntMode;
            else
            {
                mode = bindingMode.ObjectMode;
                if (!typeof(IItem).IsAssignableFrom(boundType))
                {
                    Debug.LogError("The bound object must implement FSMDropdownBinding.IItem");
                    return;
                }
                RefreshObjectList();
            }
        }
        else
        {
            Debug.LogError("Reflection step expected as last step!");
            return;
        }

        UpdateBindingSource();
    }
    void RefreshObjectList()
    {
        if (mode != bindingMode.ObjectMode) return;

        var bindingSource = GetComponent<FSMBindingSource>();
        if (bindingSource == null)
        {
            Debug.LogError("Object binding requires an FSMBindingSource component with the source list", gameObject);
            return;
        }

        var updatedListSource = bindingSource.GetBindingSource();
        if (!(updatedListSource is IList))
        {
            listSource = null;
            Debug.LogError("The source of FSMBindingSource is not a list, but a " + (updatedListSource == null ? "null" : updatedListSource.GetType().Name));
            return;
        }
        else listSource = (IList)updatedListSource;

        if (filterContainer is IFilter)
            filter = (IFilter)filterContainer;

        if (listSource == null)
        {
            Debug.LogError("listSource is null");
            return;
        }
        var itemList = new List<Dropdown.OptionData>();

        // The foreach casts each element to IItem, so every element in the list must implement it.
        foreach (IItem item in listSource)
        {
            if (filter != null && !filter.ShouldInclude(item, listSource))
                continue;
            var data = new Dropdown.OptionData(item.GetName(), item.GetIcon());
            itemList.Add(data);
        }

        // Options are built from the same filtered sequence that DropdownValueChanged and
        // UpdateBinding walk, so the indices line up.
        dropdown.options = itemList;
    }

    void DropdownValueChanged(int value)
    {
        // Int mode stores the option index. Enum mode converts the index to the enum member with
        // that numeric value, so option 2 selects the member equal to 2.
        if (mode == bindingMode.IntMode)
            SetBindingSource(value);
        else if (mode == bindingMode.EnumMode)
            SetBindingSource(Enum.ToObject(boundType, (byte)value));
        else if (mode == bindingMode.ObjectMode)
        {
            foreach (IItem item in listSource)
            {
                if (filter != null && !filter.ShouldInclude(item, listSource))
                    continue;
                // value counts down only over items the filter keeps, mapping the option index to
                // a list item. With A, B, C and B filtered out, index 1 passes A (value becomes
                // 0), ignores B, and chooses C.
                if (value == 0)
                {
                    SetBindingSource(item);
                    break;
                }
                value--;
            }
        }
    }

    protected override void UpdateBinding(object value)
    {
        // Rebuilds the options first so the lookup below sees the current list.
        RefreshObjectList();

        // Convert.ToInt32 gives the enum's numeric value, which is used directly as the option
        // index.
        if (mode == bindingMode.IntMode && value is int) dropdown.value = (int)value;
        else if (mode == bindingMode.EnumMode && value is Enum) dropdown.value = Convert.ToInt32(value);
        else if (mode == bindingMode.ObjectMode && value != null)
        {
            int i = 0;
            foreach (IItem item in listSource)
            {
                if (filter != null && !filter.ShouldInclude(item, listSource))
                    continue;
                // Matches by reference, so i becomes the item's position among the kept items.
                if (item == value) break;
                i++;
            }
            dropdown.value = i;
        }
        else if (value == null)
            Debug.LogError("Unexpected type: null for mode: " + mode);
        else Debug.LogError("Unexpected type: " + value.GetType().Name + " for mode " + mode);
    }
}
