// Stand-in of the NGUI plug-in: EventDelegate, a callback that UI events and finished tweens run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// The form a scene sets in the inspector: a component and the name of one of its methods.
	public MonoBehaviour target;
	public string methodName;
	[NonSerialized] Callback mCallback;

	// An argument the inspector gives the method: an object of the scene, or a value.
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		[NonSerialized] object mValue;

		public Parameter() { }
		public Parameter(object val) { obj = val as UnityEngine.Object; if (obj == null) mValue = val; }

		public object value { get { return obj != null ? obj : mValue; } }
	}

	// The method's arguments, one a parameter of the method.
	public Parameter[] parameters = new Parameter[0];

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>Runs the callback, or the named method of the target with its parameters; false when there is neither.</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (target != null && !string.IsNullOrEmpty(methodName))
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName || m.GetParameters().Length != parameters.Length) continue;
					m.Invoke(target, Array.ConvertAll(parameters, p => p.value));
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>Runs every delegate of the list in order.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
		}
	}

	// Two delegates are the same when they call the same method on the same object, so a list's
	// Remove finds one built anew from the same method.
	public override bool Equals(object obj)
	{
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		if (mCallback != null || other.mCallback != null) return Equals(mCallback, other.mCallback);
		return target == other.target && methodName == other.methodName;
	}

	public override int GetHashCode()
	{
		return mCallback != null ? mCallback.GetHashCode() : (methodName ?? "").GetHashCode();
	}
}
