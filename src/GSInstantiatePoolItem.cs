using UnityEngine;


/// <summary>
/// A handler is set in code, never serialized; the pool calls it after every change to poolUsed.
/// </summary>
[AddComponentMenu("[GS]/GS Instantiate Pool Item")]
public class GSInstantiatePoolItem : MonoBehaviour {
	/// interface only handler events
	public interface IHandler {
		/// changed used info
		void instantiatePoolItemChangedUsed( GSInstantiatePoolItem item);
		
		
	}
	
	
	/// used info
	public bool poolUsed = false;
	
	/// [CODE]: handler notified when the used state changes.
	[System.NonSerialized] public IHandler handler;
}
