/*
 * Loads an assembly from a file or simple name: the name is lower-cased, stripped of ".dll" (so
 * "X.DLL" works too) and given a fixed version, neutral culture and no public key token before
 * Assembly.Load.
 */
using System;
using System.Reflection;

namespace QUARATOR.Core
{
	public static class AssemblyHelper
	{
		public static Assembly LoadFrom(string assemblyName)
		{
			AssemblyName name = new AssemblyName(string.Format("{0}, Version={1}, Culture=neutral, PublicKeyToken=null", assemblyName.ToLowerInvariant().Replace(".dll", String.Empty), "2.8.14.0"));
			return Assembly.Load(name);
		}
	}
}
