/*
 * Resolves which IBindingContext a data binding reads from. An abstract base holds the owning
 * binding, which Init sets. Three variants look for contexts in different places: the nearest
 * ListBoxItem ancestors, ancestor FSMPage components filtered by the binding itself, or one
 * explicitly assigned component. Init must run before the lookups because they read binding.
 */
using System;
using UnityEngine;

public abstract class DataContext
{
    [NonSerialized]
    public IBindingContext currentContext;

    protected FSMDataBindingBase binding;

    /// <summary>
    /// Called from the binding's InitBinding. ListBoxItemDataContext dereferences binding without a
    /// null check, so its lookups need this call first.
    /// </summary>
    public void Init(FSMDataBindingBase binding)
    {
        this.binding = binding;
    }

    public abstract IBindingContext[] GetAllContexts();

    public abstract IBindingContext GetCurrentContext();

    public virtual void OnDestroy()
    {
    }
}

public class ListBoxItemDataContext : DataContext {
    public override IBindingContext[] GetAllContexts()
    {
        // Searches this object and its ancestors, including inactive ones.
        return binding.gameObject.GetComponentsInParent<ListBoxItem>(true);
    }

    public override IBindingContext GetCurrentContext()
    {
        return binding.gameObject.GetComponentsInParent<ListBoxItem>(true).PSFirstOrDefault();
    }
}

public class PageDataContext : DataContext {

    public override IBindingContext GetCurrentContext()
    {
        var pages = GetAllContexts();
        foreach (var page in pages)
        {
            // A page counts as current when the binding's step chain resolves to a non-null value
            // or type on it, and the first match is returned.
            if (binding.IdentifyCurrentContext(page))
            {
                return page;
            }
        }

        return null;
    }

    public override IBindingContext[] GetAllContexts()
    {
        // Before Init there is no binding, so an empty set is returned.
        if (binding == null) return new IBindingContext[0];
        return binding.gameObject.GetComponentsInParent<FSMPage>(true);
    }

}

public class ReferenceContext : DataContext {
    public MonoBehaviour targetContext;

    public override IBindingContext[] GetAllContexts()
    {
        // A target that does not implement IBindingContext yields no contexts and a null current
        // context.
        if (targetContext is IBindingContext)
            return new IBindingContext[] { (IBindingContext)targetContext };
        else
            return new IBindingContext[0];
    }

    public override IBindingContext GetCurrentContext()
    {
        return targetContext as IBindingContext;
    }
}
