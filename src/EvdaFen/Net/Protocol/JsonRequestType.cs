/*
 * Classifies JSON requests into three kinds, with Header as the default value.
 */
namespace EvdaFen.Net.Protocol
{
	public enum JsonRequestType
	{
		Header,
		Request,
		Protocol
	}
}
