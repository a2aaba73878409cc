// Stand-in for Amazon GameCircle's Whispersync string: a local value; with no cloud there is no cloud value and no conflict.
using System;

public class AGSSyncableDeveloperString : IDisposable
{
	string m_Value;
	bool m_IsSet;

	public void setValue(string value)
	{
		m_Value = value;
		m_IsSet = true;
	}

	public string getValue()
	{
		return m_Value;
	}

	public string getCloudValue()
	{
		return null;
	}

	public bool isSet()
	{
		return m_IsSet;
	}

	public bool inConflict()
	{
		return false;
	}

	public void markAsResolved()
	{
	}

	public void Dispose()
	{
	}
}
