/*
 * Resource error carrying a message key with its arguments, and optionally the exception that
 * caused it.
 */
using System;
using ZalroRo.SystemCommon;
namespace ZalroRo.Resource
{
	public class ResourceException : ZalroRoException
	{
		public ResourceException(string messageKey, params object[] messageArgs)
			: base(messageKey, messageArgs)
		{
		}

		public ResourceException(Exception innerException, string messageKey, params object[] messageArgs)
			: base(innerException, messageKey, messageArgs)
		{
		}
	}
}
