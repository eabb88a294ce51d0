/// <summary>
/// Binding context holding a change-notifying data source; onDataSourceChanged is raised on every
/// assignment, even when the same value is set again.
/// </summary>
public class ListBoxItem : PSMonoBehaviour, IBindingContext {

	System.ComponentModel.INotifyPropertyChanged _dataSource;
	public System.ComponentModel.INotifyPropertyChanged dataSource { 
		get {
			return _dataSource;
		}
		set {
			_dataSource = value;
			if (onDataSourceChanged != null)
				onDataSourceChanged();
		}
	}

	public event System.Action onDataSourceChanged;
}
