using UnityEngine;

public static class FromResources {
	public static ResourceRequest LoadAsync<T>(string name) where T : Object {
		return Resources.LoadAsync<T>(name);
	}
}
