/*
 * Builds an instance of the internal MS.Internal.FreezableDefaultValueFactory, seeded with
 * DoubleCollection's non-public static Empty value. The constructor is found by its single
 * Freezable parameter, and the result is returned as object because the factory type is not
 * public.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Controls.Internal
{
	internal static class FreezableDefaults
	{
		internal static object CreateDefaultValueFactory()
		{
			DoubleCollection value = (DoubleCollection)typeof(DoubleCollection).InvokeMember("Empty", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, new object[0]);
			object[] args = new object[1] { value };
			Type type = typeof(Freezable).Assembly.GetType("MS.Internal.FreezableDefaultValueFactory");
			Type[] types = new Type[1] { typeof(Freezable) };
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, types, null).Invoke(args);
		}
	}
}
