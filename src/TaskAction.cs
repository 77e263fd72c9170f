/*
 * Parses a '~'-separated action string. The first part is a method name looked up by reflection on
 * TaskReflectionMethods, and the rest are string parameters. For example, "BuildContent" yields
 * that name and an empty parameter array.
 */
using System;
using UnityEngine;
using System.Reflection;

[Serializable()]
public class TaskAction
{
    private string doAction;
    private string[] doParams;

    public TaskAction(string action)
    {
        string[] splitAction = action.Split('~');
        doAction = splitAction[0];

        // The array has length parts minus one, so an action with no '~' gets an empty array
        // rather than null.
        doParams = new string[splitAction.Length - 1];
        for (int i = 0; i < doParams.Length; i++)
        {
            doParams[i] = splitAction[i + 1];
        }
    }

    public MethodInfo DoMethod
    {
        get
        {
            // GetMethod returns null when no public method has that name.
            return typeof(TaskReflectionMethods).GetMethod(doAction);
        }
    }

    public object[] Params
    {
        get { return doParams; }
    }

    public string DoMethodName
    {
        get { return doAction; }
    }
}
