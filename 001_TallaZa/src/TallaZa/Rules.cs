/*
 * MonoBehaviour holding a constant, two int fields and three methods with empty bodies, Update
 * among them.
 */
using UnityEngine;


namespace TallaZa
{
	public class Rules : MonoBehaviour
	{
		private const int CONSTANT_VARIABLE = 6;
		private int variableName;
		public int otherVariableName;

		private void MethodName ()
		{
		}
	
		private void Update ()
		{
		}

		public void TestMethods()
		{
		}
	}
}
