/*
 * Maps packet IDs to the Type of packet class to build, keyed by the same module-high, command-low
 * packing QsEvent uses; subclasses add their entries in InitUserPack.
 */
using System.Collections;

public abstract class QsPackObjectMap 
{
	protected Hashtable objectMap = null;

	public QsPackObjectMap() {
		objectMap = new Hashtable ();
	}

	public void InitSystemEvent() {
		PushPackObject(QsEventType.SYSTEM_EVENT, QsEventType.REQ_HEART_BEAT, typeof(QsSystemEvent.HeartBeat));
		PushPackObject (QsEventType.SYSTEM_EVENT, QsEventType.RSP_HEART_BEAT, typeof(QsSystemEvent.HeartBeat));
	}

	public abstract void InitUserPack ();

	protected int GetPackID(int module, int cmd) {
		int id = 0;
		id |= (module & 0xFFFF) << 16;
		id |= (cmd & 0xFFFF);
		return id;
	}

	protected void PushPackObject(int module, int cmd, System.Type className) {
		int id = this.GetPackID(module, cmd);
		// Hashtable.Add throws on a repeated key, so each module and command pair can be
		// registered only once.
		objectMap.Add (id, className);
	}

	public System.Type GetPackObject(int packID) {
		// An unknown ID returns null instead of throwing.
		return (System.Type)objectMap [packID];
	}

	public System.Type GetPackObject(int module, int cmd) {
		int id = GetPackID (module, cmd);
		return (System.Type)objectMap [id];
	}

}
