/*
 * Collects shared delegate signatures, named by return type and then parameter types, so callers
 * can pass callbacks such as a float getter or an int handler without declaring their own.
 */
using System;


namespace core {
	public static class Callbacks {

		public delegate bool BGO(UnityEngine.GameObject go);

		public delegate bool Bool();

		public delegate bool BoolT<T>(T t);

		public delegate float Float();

		public delegate T TVoid<T>();

		/// <summary>
		/// Type parameters run result first, then argument.
		/// </summary>
		public delegate T URetT<T,U>(U u);

		public delegate void VBool(bool b);

		public delegate void VDouble(double d);

		public delegate void VFloat(float f);

		public delegate void VGO(UnityEngine.GameObject go);

		public delegate void VInt(int i);

		public delegate void VInts(int i, int j);

		public delegate void VString(string s);

		public delegate void Void();

		public delegate void VoidT<T>(T t);
	}
}
