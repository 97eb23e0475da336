/*
 * Start argument whose only content is the completion callback, stored by the constructor.
 */
using System;

namespace Common.Managers.States
{
	public class StartupPolicyParam : StartParameter
	{
		public Action onFinish;
		public StartupPolicyParam( Action onFinish )
		{
			this.onFinish = onFinish;
		}
	}
}
