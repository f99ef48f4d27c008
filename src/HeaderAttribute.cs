using System;
using UnityEngine;

/// <summary>
/// An inspector heading over a group of fields, with a line describing the group.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class HeaderAttribute : PropertyAttribute
{
	public readonly string header;
	public readonly string description;

	public HeaderAttribute(string header, string description)
	{
		this.header = header;
		this.description = description;
	}
}
