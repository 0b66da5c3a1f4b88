using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// Instantiate pull use help for optimized instance objects.
public class GSInstantiatePool : MonoBehaviour
{
	/// Property : used items of instantiated.
	public ReadOnlyCollection<GSInstantiatePoolItem> activeItems { get{ return _activeItems.AsReadOnly(); } }
	
	/// [SERIALIZABLE]: List of GSInstantiatePoolItem for processing.
	[SerializeField] private GSInstantiatePoolItem[] _items;
	/// [BASE]: GSInstantiatePoolItem that defines for processing.
	private GSInstantiatePoolItem _baseItem;
	/// List of objects used (active).
	private List<GSInstantiatePoolItem> _activeItems = new List<GSInstantiatePoolItem>();
	/// List of objects that un-use.
	private List<GSInstantiatePoolItem> _spentObjects = new List<GSInstantiatePoolItem>();
	/// Call like [Awake] method.
	private void _initialize(){
		// Without serialized items there is no base item, so both instantiate methods return null
		// for this pool.
		if (_items == null) {
			return;
		}
		// The first listed item becomes the template for new clones; the rest start out as spare
		// objects ready for reuse.
		foreach(var item in _items){
			if (_baseItem == null) {
				_baseItem = item;
			} else {
				_spentObjects.Add(item);
			}
		}
		// Clearing the array makes later calls a no-op, so calling this from Awake and again from
		// each instantiate method is harmless.
		_items = null;
	}
	/// AWAKE
	private void Awake(){
		_initialize();
	}
	/// Deactivate the pool object once after the first frame.
	private void LateUpdate(){
		// The pool stays active for its first frame so Awake runs on its children before it is
		// hidden.
		if (!_deactivated) {
			gameObject.SetActive(false);
			_deactivated = true;
		}
	}
	/// update log for optimize
	private bool _updated = false;
	/// instant pool deactivated
	private bool _deactivated = false;
	/// Instant object instead is clone.
	public GameObject instantiatePool(){
		return instantiatePool(transform, Vector3.zero);
	}
	/// Instant object instead is clone.
	public GameObject instantiatePool(Transform parent, Vector3 localPosition){
		_initialize();
		if (_baseItem == null) {
			return null;
		}
		// Released items move to the spare list only here or in unUseAll, so a release has to be
		// processed before a spare is taken.
		updatePool();
		GSInstantiatePoolItem clone = null;
		if (_spentObjects.Count > 0) {
			clone = _spentObjects[0];
			_spentObjects.RemoveAt(0);
		} else {
			// Cloning needs no pool work; the clone is found through the GSInstantiatePoolItem the
			// template carries.
			GameObject obj = Object.Instantiate(_baseItem.gameObject) as GameObject;
			clone = obj.GetComponent<GSInstantiatePoolItem>();
		}
		clone.poolUsed = true;
		if (clone.handler != null) {
			clone.handler.instantiatePoolItemChangedUsed(clone);
		}
		clone.transform.SetParent(parent);
		clone.transform.localPosition = localPosition;
		_activeItems.Add(clone);
		return clone.gameObject;
	}
	/// Instant object instead is clone.
	public GameObject instantiateUIItem(){
		return instantiateUIItem(transform);
	}
	/// Instant object instead is clone.
	public GameObject instantiateUIItem(Transform parent){
		_initialize();
		if (_baseItem == null) {
			return null;
		}
		updatePool();
		GSInstantiatePoolItem clone = null;
		if (_spentObjects.Count > 0) {
			clone = _spentObjects[0];
			_spentObjects.RemoveAt(0);
		} else {
			GameObject obj = Object.Instantiate(_baseItem.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
			clone = obj.GetComponent<GSInstantiatePoolItem>();
		}
		clone.poolUsed = true;
		clone.transform.SetParent(parent);
		// Reparenting under a UI parent can change the scale, so it is set back to one.
		clone.transform.localScale = Vector3.one;
		if (clone.handler != null) {
			clone.handler.instantiatePoolItemChangedUsed(clone);
		}
		_activeItems.Add(clone);
		return clone.gameObject;
	}
	/// Un-use all instant objects.
	public void unUseAll(){
		foreach (GSInstantiatePoolItem item in _activeItems) {
			item.poolUsed = false;
			item.transform.SetParent(transform);
			if (item.handler != null) {
				item.handler.instantiatePoolItemChangedUsed(item);
			}
		}
		// Forces updatePool to run at once, so every released item is back in the spare list
		// before this returns.
		_updated = true;
		updatePool();
	}	
	/// Unuse instant object.
	public void unUseItem(GSInstantiatePoolItem item){
		if (!item.poolUsed) {
			return;
		}
		item.poolUsed = false;
		item.transform.SetParent(transform);
		if (item.handler != null) {
			item.handler.instantiatePoolItemChangedUsed(item);
		}
		// The item stays in the active list until the next updatePool, which moves it to the spare
		// list.
		_updated = true;
	}
	
	
	
	/// Update the pool.
	public void updatePool(){
		if (!_updated) {
			return;
		}
		uint numRemoved = 0;
		// Destroyed objects compare equal to null in Unity, so removing null drops items destroyed
		// elsewhere.
		numRemoved += (uint)_activeItems.RemoveAll( x => x == null );
		numRemoved += (uint)_spentObjects.RemoveAll( x => x == null );
		if (local_removeObjects != null) {
			local_removeObjects.Clear();
		}
		// Items to move are collected first because the active list cannot change while it is
		// being iterated.
		foreach(var item in _activeItems){
			if (!item.poolUsed) {
				if (local_removeObjects == null) {
					local_removeObjects = new List<GSInstantiatePoolItem>();
				}
				local_removeObjects.Add(item);
			}
		}
		if (local_removeObjects != null) {
			foreach(var item in local_removeObjects){
				_spentObjects.Add(item);
				_activeItems.Remove(item);
			}
			local_removeObjects.Clear();
		}
		
		_updated = false;
	}
	
	/// local for update.
	private List<GSInstantiatePoolItem> local_removeObjects = null;
	
	/// Destroy unused objects in pool.
	public void destroyUnused(){
		updatePool();
		foreach(var item in _spentObjects){
			// Items destroyed elsewhere compare equal to null, so they are skipped here.
			if (item != null) {
				Destroy( item.gameObject );
			}
		}
		_spentObjects.Clear();
	}
}
