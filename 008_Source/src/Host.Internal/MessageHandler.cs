/*
 * Declares two parameterless one-method interfaces and a delegate type taking an engine, a channel
 * and a record envelope.
 */
using VELTELIX.WebEngine;
using Host.Internal;
using VELTELIX.Base;
namespace Host.Internal
{
	internal interface IRefreshable
	{
		void Refresh();
	}

	internal delegate void MessageHandler( VELTELIX.WebEngine.Engine engine, ChannelBase channel, RecordEnvelope m );

    internal interface IResettable
    {
		void Reset();
	}
}
