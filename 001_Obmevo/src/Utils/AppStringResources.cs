/*
 * Implements StringResources by forwarding assembly registration and string lookups, with their
 * format arguments, to ApplicationResources.Instance.
 */
using Lanlavik;

namespace Obmevo.Utils
{
	internal class AppStringResources : StringResources
	{
		public override void RegisterAssembly(string dllPath, string dllNamespace)
		{
			ApplicationResources.Instance.RegisterAssembly(dllPath, dllNamespace);
		}
		public override string Get(string id, params object[] args)
		{
			return ApplicationResources.Instance.GetString(id, args);
		}
	}
}
