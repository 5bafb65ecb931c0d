using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 順番に呼ばれるアクションの表. An action event names ordering actions (methods of the acting
/// character, such as CreateFireBreath) with their arguments as text; the table knows each
/// action's argument types, turns the text into values and calls the method.
/// </summary>
[System.Serializable]
public class OrderingActionTable : UnityEngine.Object
{
	/// <summary>
	/// 実行する呼び出し: the action's name and its arguments as text.
	/// </summary>
	[System.Serializable]
	public class Executer
	{
		public string name = string.Empty;
		public List<string> args = new List<string>();
	}

	public List<OrderingAction> actions = new List<OrderingAction>();

	public OrderingAction this[string name]
	{
		get { return actions.Find(action => action.name == name); }
	}

	/// <summary>
	/// 事前に読むエフェクト: the arguments of the EffectId type.
	/// </summary>
	public List<int> GetEffectIds(Executer executer)
	{
		List<int> ids = new List<int>();
		OrderingAction action = this[executer.name];
		if (action == null)
		{
			return ids;
		}
		for (int i = 0; i < action.Args.Count && i < executer.args.Count; ++i)
		{
			int id;
			if (action.Args[i] == OrderingAction.EffectIdType && int.TryParse(executer.args[i], out id) && id > 0)
			{
				ids.Add(id);
			}
		}
		return ids;
	}

	/// <summary>
	/// The method is looked up on the owner's components; one taking object[] gets every
	/// argument, one taking a single value gets the first.
	/// </summary>
	public void Execute(Character owner, Executer executer)
	{
		OrderingAction action = this[executer.name];
		if (action == null)
		{
			return;
		}
		object[] values = new object[action.Args.Count];
		for (int i = 0; i < values.Length; ++i)
		{
			values[i] = action.Parse(i, i < executer.args.Count ? executer.args[i] : null);
		}
		foreach (MonoBehaviour behaviour in owner.GetComponents<MonoBehaviour>())
		{
			MethodInfo method = behaviour.GetType().GetMethod(executer.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
			{
				continue;
			}
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length == 0)
			{
				method.Invoke(behaviour, null);
			}
			else if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
			{
				method.Invoke(behaviour, new object[] { values });
			}
			else if (parameters.Length == 1 && values.Length > 0)
			{
				method.Invoke(behaviour, new object[] { values[0] });
			}
			return;
		}
	}
}
