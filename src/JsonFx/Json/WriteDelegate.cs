using System;


namespace JsonFx.Json
{
	/// <summary>
	/// Delegate for custom writing functions.
	/// </summary>
	public delegate void WriteDelegate<T>(JsonWriter writer, T value);
}
