/*
 * Fills a ListBox from a bound collection. Each non-null element that implements
 * INotifyPropertyChanged becomes a template child whose ListBoxItem gets the element as its data
 * source. Other elements are logged and skipped. A trailer is appended when fewer children than a
 * configured threshold were created.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;

[RequireComponent(typeof(ListBox))]
[AddComponentMenu("RenraTo/FSM/ListBox data binding")]
public class FSMListBoxBinding : FSMDataBindingBase {

    ListBox listBox;

    [FullInspector.ShowInInspector]
    public int showTrailerIfItemCountLessThan
    {
        get { return _showTrailerIfItemCountLessThan; }
        // Changing the threshold re-renders with the cached value. Before any pull, currentSource
        // is null and UpdateBinding returns at once.
        set {
            _showTrailerIfItemCountLessThan = value;
            // Triggers a rebind
            UpdateBinding(currentSource);
        }
    }

    [SerializeField, HideInInspector]
    int _showTrailerIfItemCountLessThan;

    void Start()
    {
        listBox = GetComponent<ListBox>();

        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        if (value == null)
            return;
        if (value is IEnumerable)
        {
            var items = (IEnumerable)value;
            // Clears existing children first, so every update rebuilds the whole list.
            listBox.ClearChildren();
            int i = 0;
            foreach (var item in items)
            {
                if (item == null) continue;

                if (item is INotifyPropertyChanged)
                {
                    var child = listBox.CreateTemplateChild();
                    child.GetComponent<ListBoxItem>().dataSource = (INotifyPropertyChanged)item;
                    i++;
                }
                else
                {
                    Debug.LogError("The following class must implement INotifyPropertyChanged: "+item.GetType().FullName);
                }

            }
            // i counts created children only. With a threshold of 3, two valid items show the
            // trailer and three do not, and a threshold of 0 never shows it.
            if (listBox.trailer != null && i < showTrailerIfItemCountLessThan)
            {
                listBox.CreateTrailer();
            }
        }
        else {
            Debug.LogError("Only IEnumerable can be bound to a ListBox");
        }
    }
}
