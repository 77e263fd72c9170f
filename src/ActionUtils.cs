/*
 * Calls the method that a TaskAction resolves to through reflection, passing the caller's
 * mandatory arguments ahead of the action's own parameters. The generic overload checks the
 * method's return type against T before invoking, and on a mismatch it logs and returns
 * default(T). The non-generic overloads use a private marker type to mean that no return value is
 * expected. GetPassingParams maps the combined arguments onto the declared parameters.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class ActionUtils
{
	/// <summary>
	/// Used as T by the non-generic overloads. The return-type check accepts a void method only
	/// when T is this type.
	/// </summary>
	private class NoReturnValue { }

	public static void PerformAction(string actionStr, params object[] mandatoryParams)
	{
		try
		{
			PerformAction<ActionUtils.NoReturnValue>(actionStr, mandatoryParams);
		}
		catch (Exception exception)
		{
			// Any exception, including one rethrown after a failed invocation, is logged here, so
			// the non-generic overloads do not throw to their caller.
			Debug.LogException(exception);
		}
	}

	public static void PerformAction(TaskAction action, params object[] mandatoryParams)
	{
		try
		{
			PerformAction<ActionUtils.NoReturnValue>(action, mandatoryParams);
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
	}

	public static T PerformAction<T>(string actionStr, params object[] mandatoryParams)
	{
		TaskAction action = new TaskAction(actionStr);
		return PerformAction<T>(action, mandatoryParams);
	}

	public static T PerformAction<T>(TaskAction action, params object[] mandatoryParams)
	{
		var methodInfo = action.DoMethod;
		if ((MethodInfo)null == methodInfo)
		{
			Debug.LogError("Can't find mission method: " + action.DoMethodName);
			return default(T);
		}

		// For example, requesting a void method through PerformAction<int> logs an error and
		// returns 0.
		if (methodInfo.ReturnType == typeof(void) && typeof(T) != typeof(ActionUtils.NoReturnValue))
		{
			Debug.LogErrorFormat("Incorrect return type. Method returns void, but got {0} in method {1}", typeof(T).ToString(), action.DoMethodName);
			return default(T);
		}
		else if (methodInfo.ReturnType != typeof(void) && methodInfo.ReturnType != typeof(T))
		{
			Debug.LogErrorFormat("Incorrect return type. Expected {0} but got {1} in method {2}", typeof(T).ToString(), methodInfo.ReturnType.ToString(), action.DoMethodName);
			return default(T);
		}
		else
		{
			var actionParams = action.Params;
			var mandatoryParaLen = mandatoryParams.Length;

			// The mandatory values come first: with 2 mandatory and 3 action parameters, indices
			// 0–1 hold the mandatory values and indices 2–4 hold the action parameters.
			var actionParamsWithoutMandatory = new object[actionParams.Length + mandatoryParaLen];
			for (int i = 0; i < mandatoryParaLen; i++)
			{
				actionParamsWithoutMandatory[i] = mandatoryParams[i];
			}
			for (int i = mandatoryParaLen; i < actionParamsWithoutMandatory.Length; i++)
			{
				actionParamsWithoutMandatory[i] = actionParams[i - mandatoryParaLen];
			}

			string otherParamsStr;
			object[] invokeParams = GetPassingParams(methodInfo, actionParamsWithoutMandatory, out otherParamsStr);
			try
			{
				if (methodInfo.ReturnType == typeof(void))
				{
					methodInfo.Invoke(typeof(TaskReflectionMethods), invokeParams);
					return default(T);
				}
				else
				{
					return (T)methodInfo.Invoke(typeof(TaskReflectionMethods), invokeParams);
				}
			}
			catch (Exception exception)
			{
				// Lists each argument's runtime type for the log entry before the exception is
				// rethrown.
				string invokeParamsStr = String.Empty;
				foreach (var p in invokeParams)
				{
					invokeParamsStr += p == null ? "null, " : p.GetType().ToString() + ",";
				}
				Debug.LogError(string.Format("Exception when calling {0} with params: {1}. Last params type: {2}", action.DoMethodName, invokeParamsStr, otherParamsStr));
				throw exception;
			}
		}
	}

	static object[] GetPassingParams(MethodInfo doMethod, object[] actionParams, out string otherParamsStr)
	{
		var parameters = doMethod.GetParameters();
		object[] result = new object[parameters.Length];
		otherParamsStr = string.Empty;
		for (int i = 0; i < parameters.Length; i++)
		{
			// A params parameter takes every remaining value from index i onward and ends the
			// loop. For example, 5 values with params at index 2 give an array of 3.
			if (Attribute.IsDefined(parameters[i], typeof(ParamArrayAttribute)))
			{
				var otherParams = new object[actionParams.Length - i];
				for (int j = i; j < actionParams.Length; j++)
				{
					otherParamsStr += actionParams[j] == null ? "null, " : actionParams[j].GetType().ToString() + ", ";
					otherParams[j - i] = actionParams[j];
				}
				result[i] = otherParams;
				break;
			}
			else if (i >= actionParams.Length)
			{
				// The missing argument is logged but left null in the result, and the call still
				// goes ahead.
				Debug.LogError("Too few parameters when calling " + doMethod.Name);
			}
			else
			{
				result[i] = actionParams[i];
			}
		}
		return result; 
	}
}
