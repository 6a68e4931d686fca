/*
 * Editor-only assertion helpers. Every method is Conditional on UNITY_EDITOR, so calls to them,
 * including their argument expressions, are compiled away wherever that symbol is not defined.
 */
using TallaZa.Assertions;
using UnityEngine;

namespace TallaZa.Assertions
{
    public static class Assert
    {
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void IsTrue(bool condition)
        {
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void IsTrue(bool condition, string assertString)
        {
            // A failed check only logs an error with the message; it neither throws nor stops
            // execution.
            if (!condition)
            {
                Debug.LogError("assert failed! " + assertString);
            }
        }
       
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void IsFalse(bool condition)
        {
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void IsFalse(bool condition, string assertString)
        {
            if (condition)
            {
                Debug.LogError("assert failed! " + assertString);
            }
        }
    }
}
