// How PSMonoBehaviourConverter brings a behaviour back: Singleton finds the existing one by its path;
// Instantiate and OptIn create its object (from the registered prefab) with name, parent and transform.
public enum PSSerializationMode {
	Singleton,
	Instantiate,
	/// <summary>
	/// Path uses OptIn together with PSSerialize on the members it writes.
	/// </summary>
	OptIn
}
