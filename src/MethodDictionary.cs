/*
 * The one-parameter methods of a given name on a target (any visibility, declared on its class or
 * a base class), keyed by parameter type. TryInvoke calls the overload for the argument's runtime
 * type, or failing that its nearest base type, then an interface it implements.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class MethodDictionary
{
	readonly object _target;
	readonly Dictionary<Type, MethodInfo> _methods = new Dictionary<Type, MethodInfo>();

	public MethodDictionary(object target, string methodName)
	{
		_target = target;

		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The most derived declaration of a parameter type wins.
		for(var type = target.GetType(); type != null; type = type.BaseType)
		{
			foreach(var method in type.GetMethods(flags))
			{
				if(method.Name != methodName) continue;

				var parameters = method.GetParameters();
				if(parameters.Length != 1) continue;

				var parameterType = parameters[0].ParameterType;
				if(!_methods.ContainsKey(parameterType)) _methods.Add(parameterType, method);
			}
		}
	}

	/// <summary>
	/// False when arg is null or no overload takes it.
	/// </summary>
	public bool TryInvoke(object arg)
	{
		if(arg == null) return false;

		MethodInfo method = null;

		for(var type = arg.GetType(); type != null && method == null; type = type.BaseType)
		{
			_methods.TryGetValue(type, out method);
		}

		if(method == null)
		{
			foreach(var type in arg.GetType().GetInterfaces())
			{
				if(_methods.TryGetValue(type, out method)) break;
			}
		}

		if(method == null) return false;

		try
		{
			method.Invoke(method.IsStatic ? null : _target, new object[] { arg });
		}
		catch(TargetInvocationException e)
		{
			// Rethrow the method's own exception, not the reflection wrapper.
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}
}
