// Stand-in for RAIN's serialization markers (RAIN.Serialization).
using System;

namespace RAIN.Serialization
{
	[AttributeUsage(AttributeTargets.Class)]
	public class RAINSerializableClassAttribute : Attribute
	{
	}
}
