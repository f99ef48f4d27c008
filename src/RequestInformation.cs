/*
 * A serializable set of strings describing one bundle request and its client context.
 */
using System;

[Serializable]
public class RequestInformation
{
	public string ApplicationVersion;
	public string Platform;
	public string TextureQuality;
	public string ImageQuality;
	public string Tag;
	public string VersionHash;
	public string DomainModel;
}
