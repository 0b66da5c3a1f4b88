/*
 * Wraps a pointer to a native JSON node and passes every type check, value read and child lookup
 * to UPJPlugin. Children come back as new wrappers, so paths chain, as in json["a"][0].
 */
using System;

public struct LORRONEXJson {
	private IntPtr _content;
	
	public LORRONEXJson(IntPtr content){
		_content = content;
	}
	
	public void reset() {
		_content = IntPtr.Zero;
	}
	
	/// <summary>
	/// Only this check is done locally. Every other member asks the plugin, even when the wrapper
	/// is empty.
	/// </summary>
	public bool empty { get { return _content == IntPtr.Zero ? true : false;	} }
	
	public bool isNull { get { return UPJPlugin.upjContentIsNull(_content); } }
	
	public bool isObject { get { return UPJPlugin.upjContentIsObject(_content);	} }
	
	public bool isArray { get { return UPJPlugin.upjContentIsArray(_content); } }
	
	public bool isString { get { return UPJPlugin.upjContentIsString(_content);	} }
	
	public LORRONEXJson this[string name] { get { 
		return new LORRONEXJson(UPJPlugin.upjContentChildName( _content, name)); 
	} }
	
	public LORRONEXJson this[int index] { get { 
		return new LORRONEXJson(UPJPlugin.upjContentChildIndex( _content, index)); 
	} }
	
	public string asString { get {
		return UPJPlugin.upjContentString( _content);
	} }
	
	public int asInt { get {
		return UPJPlugin.upjContentInt(_content);
	} }
	
	public long asLong { get {
		return UPJPlugin.upjContentLong(_content);
	} }
	
	public bool asBool { get {
		return UPJPlugin.upjContentBool(_content);
	} }
	
	public int count { get {
		return UPJPlugin.upjContentCount(_content);
	} }	
}
