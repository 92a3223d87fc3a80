// Stand-in for the Unity engine's MonoBehaviour: messages found by name through base classes, the life cycle, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<string, MethodInfo[]> sMessages = new Dictionary<string, MethodInfo[]>();
		internal bool mLifeAwoken, mLifeStarted, mLifeLive;

		// The methods named so on the class or the nearest base class that declares one, whatever their access.
		private static MethodInfo[] FindMessage(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (sMessages.TryGetValue(key, out found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
					m => m.Name == name && !m.IsGenericMethodDefinition);
				if (found.Length > 0) break;
			}
			sMessages[key] = found;
			return found;
		}

		// Calls the message if the class has it; true when it was found.
		internal bool CallMessage(string name, object value = null, bool hasValue = false)
		{
			MethodInfo[] methods = FindMessage(GetType(), name);
			MethodInfo chosen = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					chosen = m;
					break;
				}
				if (ps.Length == 0 && chosen == null) chosen = m;
			}
			if (chosen == null) return methods.Length > 0 && LogBadArgument(name);
			object[] args = chosen.GetParameters().Length == 0 ? null : new[] { value };
			try
			{
				object result = chosen.Invoke(this, args);
				if (result is IEnumerator routine) StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		// Calls a message that takes two arguments (OnRenderImage).
		internal void CallMessageWithTwo(string name, object first, object second)
		{
			foreach (MethodInfo m in FindMessage(GetType(), name))
			{
				if (m.GetParameters().Length != 2) continue;
				try
				{
					m.Invoke(this, new[] { first, second });
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
				return;
			}
		}

		private bool LogBadArgument(string name)
		{
			Debug.LogError("Failed to call function " + name + " of class " + GetType().Name + ": the argument does not fit");
			return true;
		}

		internal override void OnObjectActivated()
		{
			if (!mGameObject.activeInHierarchy || mDestroyed) return;
			if (!mLifeAwoken)
			{
				mLifeAwoken = true;
				CallMessage("Awake");
				if (mDestroyed) return;
			}
			UpdateLive();
		}

		internal override void OnObjectDeactivated()
		{
			SetLive(false);
			StopAllCoroutines();
		}

		internal override void UpdateLive()
		{
			SetLive(!mDestroyed && mLifeAwoken && enabled && mGameObject.activeInHierarchy);
		}

		private void SetLive(bool live)
		{
			if (live == mLifeLive) return;
			mLifeLive = live;
			CallMessage(live ? "OnEnable" : "OnDisable");
		}

		internal override void OnDestroyed()
		{
			if (mLifeAwoken) CallMessage("OnDestroy");
		}

		internal bool ReadyToStart { get { return mLifeLive && !mLifeStarted && !mDestroyed; } }

		internal void RunStart()
		{
			mLifeStarted = true;
			CallMessage("Start");
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo[] methods = FindMessage(GetType(), methodName);
			if (methods.Length == 0)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = methods[0].GetParameters().Length == 0 ? null : new[] { value };
			return StartRoutine((IEnumerator)methods[0].Invoke(this, args), methodName);
		}

		private Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (!mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine, methodName);
			StandIn.mCoroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in StandIn.mCoroutines.ToArray())
				if (co.mOwner == this && co.mMethod == methodName) co.Finish();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in StandIn.mCoroutines.ToArray())
				if (co.mOwner == this && co.mRoutine == routine) co.Finish();
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.mOwner == this) routine.Finish();
		}

		/// <summary>
		/// Public in Unity; internal in this stub, so scripts outside this assembly can't call it.
		/// </summary>
		internal void StopAllCoroutines()
		{
			foreach (Coroutine co in StandIn.mCoroutines.ToArray())
				if (co.mOwner == this) co.Finish();
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoutine;
		internal readonly string mMethod;
		private object mWait;
		private int mLastFrame;
		private float mResumeTime;
		internal bool mDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			mOwner = owner;
			mRoutine = routine;
			mMethod = method;
		}

		internal bool Ready
		{
			get
			{
				if (mWait is Coroutine co) return co.mDone;
				if (mWait is AsyncOperation op) return op.isDone;
				if (mWait is WaitForSeconds) return Time.time >= mResumeTime;
				return Time.frameCount > mLastFrame;
			}
		}

		internal void Step()
		{
			mLastFrame = Time.frameCount;
			bool more;
			try
			{
				more = mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Finish();
				return;
			}
			mWait = mRoutine.Current;
			if (mWait is IEnumerator nested) mWait = mOwner.StartCoroutine(nested);
			if (mWait is WaitForSeconds w) mResumeTime = Time.time + w.mSeconds;
		}

		// Ends this coroutine; those waiting on it go on at once.
		internal void Finish()
		{
			if (mDone) return;
			mDone = true;
			StandIn.mCoroutines.Remove(this);
			foreach (Coroutine co in StandIn.mCoroutines.ToArray())
				if (co.mWait == this && !co.mDone) co.Step();
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal float mProgress;

		/// <summary>
		/// Public in Unity; internal in this stub. It turns true only once mProgress reaches 1, and
		/// nothing in this class raises mProgress.
		/// </summary>
		internal bool isDone { get { return mProgress >= 1.0f; } }

		public float progress { get { return mProgress; } }
	}
}
