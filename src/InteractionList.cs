/*
 * InvokeAll runs the interactions in list order and skips a target that is null or destroyed. It
 * finds each instance method by name through reflection on the target's runtime type, public or
 * not. A parameterless method gets no arguments; any other method gets the one value ArgumentValue
 * picks by testing the Argument's bool, string and int flags in turn.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Calls set up in the inspector: a method on a target object, with an optional argument.
/// </summary>
[System.Serializable]
public class InteractionList {
    [System.Serializable]
    public class Interaction {
        public Object target;
        public string methodName;
        public Argument argument;
    }

    public List<Interaction> interactions;

    public void InvokeAll() {
        foreach (var interaction in interactions) {
            if (interaction.target == null) {
                continue;
            }
            var method = interaction.target.GetType().GetMethod(interaction.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method.GetParameters().Length == 0) {
                method.Invoke(interaction.target, null);
            } else {
                method.Invoke(interaction.target, new object[] { ArgumentValue(interaction.argument) });
            }
        }
    }

    private static object ArgumentValue(Argument argument) {
        if (argument.IsBool) {
            return argument.boolValue;
        } else if (argument.IsString) {
            return argument.stringValue;
        } else if (argument.IsInt) {
            return argument.intValue;
        }
        // Reached when no flag is set, so the object reference is passed even when it is null.
        return argument.objectReferenceValue;
    }
}
