/// <summary>
/// Marks an object that a data binding can take as its context (pages, list box items...).
/// </summary>
public interface IBindingContext
{ }
