// Stand-in for Amazon GameCircle's Whispersync data map: named strings and nested maps, kept in memory.
using System;
using System.Collections.Generic;

public class AGSGameDataMap : IDisposable
{
	readonly Dictionary<string, AGSSyncableDeveloperString> m_Strings = new Dictionary<string, AGSSyncableDeveloperString>();
	readonly Dictionary<string, AGSGameDataMap> m_Maps = new Dictionary<string, AGSGameDataMap>();

	public AGSSyncableDeveloperString getDeveloperString(string name)
	{
		AGSSyncableDeveloperString value;
		if (!m_Strings.TryGetValue(name, out value))
		{
			value = new AGSSyncableDeveloperString();
			m_Strings[name] = value;
		}
		return value;
	}

	public AGSGameDataMap GetMap(string name)
	{
		AGSGameDataMap map;
		if (!m_Maps.TryGetValue(name, out map))
		{
			map = new AGSGameDataMap();
			m_Maps[name] = map;
		}
		return map;
	}

	/// The names of the strings that have been given a value.
	public HashSet<string> getDeveloperStringKeys()
	{
		HashSet<string> keys = new HashSet<string>();
		foreach (KeyValuePair<string, AGSSyncableDeveloperString> pair in m_Strings)
		{
			if (pair.Value.isSet())
				keys.Add(pair.Key);
		}
		return keys;
	}

	public HashSet<string> GetMapKeys()
	{
		return new HashSet<string>(m_Maps.Keys);
	}

	public void Dispose()
	{
	}
}
