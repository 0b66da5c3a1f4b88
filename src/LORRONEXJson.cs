using System;

/// <summary>
/// A thin wrapper over a native JSON node pointer. Every access is a call into native code, and
/// indexers return a wrapper that may be empty.
/// </summary>
public struct LORRONEXJson {
	private IntPtr _content;
	
	public LORRONEXJson(IntPtr content){
		_content = content;
	}
	
	public void reset() {
		_content = IntPtr.Zero;
	}
	
	/// <summary>
	/// Only the pointer is checked; empty is not the same as isNull, which asks native code whether
	/// the value is JSON null.
	/// </summary>
	public bool empty { get { return _content == IntPtr.Zero ? true : false;	} }
	
	public bool isNull { get { return LORRONEXPlugin.lorronexContentIsNull(_content); } }
	
	public bool isObject { get { return LORRONEXPlugin.lorronexContentIsObject(_content);	} }
	
	public bool isArray { get { return LORRONEXPlugin.lorronexContentIsArray(_content); } }
	
	public bool isString { get { return LORRONEXPlugin.lorronexContentIsString(_content);	} }
	
	public LORRONEXJson this[string name] { get { 
		return new LORRONEXJson(LORRONEXPlugin.lorronexContentChildName( _content, name)); 
	} }
	
	public LORRONEXJson this[int index] { get { 
		return new LORRONEXJson(LORRONEXPlugin.lorronexContentChildIndex( _content, index)); 
	} }
	
	public string asString { get {
		return LORRONEXPlugin.lorronexContentString( _content);
	} }
	
	public int asInt { get {
		return LORRONEXPlugin.lorronexContentInt(_content);
	} }
	
	public long asLong { get {
		return LORRONEXPlugin.lorronexContentLong(_content);
	} }
	
	public bool asBool { get {
		return LORRONEXPlugin.lorronexContentBool(_content);
	} }
	
	public int count { get {
		return LORRONEXPlugin.lorronexContentCount(_content);
	} }	
}
