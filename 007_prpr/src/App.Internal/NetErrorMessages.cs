/*
 * Wraps message exchanges and error text for an embedded web view. FlagRequestSender and
 * CommandSender each build a typed message with CreateMessage and write their arguments in a fixed
 * order. Each then passes the message through the object's channel: the flag request reads back an
 * integer reply, while the command is sent without reading anything back. DownloadCommandEventArgs
 * reads a key from an incoming download message and uses it to resolve a CommandSender through
 * BrowserObject.GetObject, so a handler can issue a command tied to that download.
 * NetErrorMessages is a stateless lookup from ErrorCode to a readable English sentence.
 */
using VELTELIX.WebBrowser;

namespace App.Internal { 
/// <summary>
/// Sends a named boolean to the other side of the channel and returns the integer it answers with.
/// </summary>
internal class FlagRequestSender : VELTELIX.WebBrowser.BrowserObject {
/// <summary>
/// The name is written before the flag, so the receiver must read them in that same order.
/// </summary>
public int SendRequestWithFlag(string name, bool flag) {
MessageWriter message = this.CreateMessage(MessageKind.FlagRequest);
message.WriteString(name, false);
message.WriteBoolean(flag);
// GetChannel's result is cast to the serial-format channel interface before sending. Unlike
// CommandSender, this call passes true and uses the returned reader as the reply.
MessageReader reply = ((IChannel<SerialFormat, MessageReader, MessageWriter>)this.GetChannel()).SendMessage(message, true);
// Exactly one Int32 is read from the reply, and any further data in it is left unread.
int result = reply.ReadInt32();
return result;
}
} // FlagRequestSender
} // App.Internal

namespace App.Internal { 
/// <summary>
/// Sends a RenderMode to the other side as a command, without reading any reply.
/// </summary>
internal class CommandSender : VELTELIX.WebBrowser.BrowserObject {
public void SendCommand(RenderMode mode) {
MessageWriter message = this.CreateMessage(MessageKind.Command);
// The enum travels as its underlying integer, so both sides must agree on RenderMode's numbering.
// For a mode whose value is 2, the message carries the Int32 2.
message.WriteInt32((int)(mode));
((IChannel<SerialFormat, MessageReader, MessageWriter>)this.GetChannel()).SendMessage(message);
}
} // CommandSender
} // App.Internal

namespace App.Internal { 
/// <summary>
/// Download event arguments that also carry the CommandSender tied to the download that raised the
/// event.
/// </summary>
internal class DownloadCommandEventArgs : VELTELIX.WebBrowser.DownloadEventArgs {
// Member variables
private CommandSender commandSender;

// Constructor
internal DownloadCommandEventArgs(WebViewHost host, MessageReader message) : base(message) {
// The base constructor has already run with this same message before this line. The key is
// therefore built from the reader after that, and the order of reads must match the order in which
// the sender wrote the fields.
RequestKey key = new RequestKey(message);
// The sender is resolved once, at construction, from the host and the key just read, rather than
// being constructed here.
this.commandSender = VELTELIX.WebBrowser.BrowserObject.GetObject<CommandSender>(host, key, null);
}
// Member functions

internal CommandSender GetCommand() {
// Returns the sender resolved in the constructor, the same object on every call.
return commandSender;
}
} // DownloadCommandEventArgs
} // App.Internal

namespace App.Internal { 
/// <summary>
/// Maps network error codes to fixed English descriptions for display.
/// </summary>
internal class NetErrorMessages {
/// <summary>
/// Any code without a case in the switch keeps the numeric fallback, so the method returns text for
/// every input instead of failing.
/// </summary>
public static string GetErrorMessage(VELTELIX.WebBrowser.ErrorCode errorCode) {
// The fallback is built first and is overwritten only when a case matches. If a code with no case
// has the value 7, the result is "Error code:7".
string message = string.Format("Error code:{0}", (int)errorCode);
// Each case only reassigns message and breaks, so the order of the cases has no effect. Supporting
// a new code takes one more case here.
switch (errorCode) {
case VELTELIX.WebBrowser.ErrorCode.InsecureResponse: 
message = "The server's response was insecure (e.g. there was a cert error).";
break;
case VELTELIX.WebBrowser.ErrorCode.InvalidSpdyStream: 
message = "Attempted use of an unknown SPDY stream id.";
break;
case VELTELIX.WebBrowser.ErrorCode.ResponseHeadersTooBig: 
message = "The headers section of the response is too large.";
break;
case VELTELIX.WebBrowser.ErrorCode.EmptyResponse: 
message = "The server closed the connection without sending any data.";
break;
case VELTELIX.WebBrowser.ErrorCode.MethodNotSupported: 
message = "The server did not support the request method.";
break;
case VELTELIX.WebBrowser.ErrorCode.InvalidChunkedEncoding: 
message = "Error in chunked transfer encoding.";
break;
case VELTELIX.WebBrowser.ErrorCode.InvalidResponse: 
message = "The server's response was invalid.";
break;
case VELTELIX.WebBrowser.ErrorCode.UnsafePort: 
message = "Attempting to load an URL with an unsafe port number.";
break;
case VELTELIX.WebBrowser.ErrorCode.UnsafeRedirect: 
message = "Attempting to load an URL resulted in an unsafe redirect (e.g., a redirect to file:// is considered unsafe).";
break;
case VELTELIX.WebBrowser.ErrorCode.TooManyRedirects: 
message = "Attempting to load an URL resulted in too many redirects.";
break;
case VELTELIX.WebBrowser.ErrorCode.UnknownUrlScheme: 
message = "The scheme of the URL is unknown.";
break;
case VELTELIX.WebBrowser.ErrorCode.DisallowedUrlScheme: 
message = "The scheme of the URL is disallowed.";
break;
case VELTELIX.WebBrowser.ErrorCode.InvalidUrl: 
message = "The URL is invalid.";
break;
case VELTELIX.WebBrowser.ErrorCode.CertificateInvalid: 
message = "The server responded with a certificate that is invalid.";
break;
case VELTELIX.WebBrowser.ErrorCode.CertificateRevoked: 
message = "The server responded with a certificate has been revoked.";
break;
case VELTELIX.WebBrowser.ErrorCode.CertificateUnableTocheckRevocation: 
message = "Revocation information for the security certificate for this site is not available. ";
break;
case VELTELIX.WebBrowser.ErrorCode.CertificateNoRevocationMechanism: 
message = "The certificate has no mechanism for determining if it is revoked.";
break;
case VELTELIX.WebBrowser.ErrorCode.CertificateContainsError: 
message = "The server responded with a certificate that contains errors.";
break;
case VELTELIX.WebBrowser.ErrorCode.CertificateAuthorityInvalid: 
message = "The server responded with a certificate that is signed by an authority we don't trust.";
break;
case VELTELIX.WebBrowser.ErrorCode.CertificateDateInvalid: 
message = "The server responded with a certificate that, by our clock, appears to either not yet be valid or to have expired. ";
break;
case VELTELIX.WebBrowser.ErrorCode.CertificateCommonNameInvalid: 
message = "The server responded with a certificate whose common name did not match the host name.";
break;
// OK also maps to a sentence, so callers get text even when no error occurred and need not
// special-case success.
case VELTELIX.WebBrowser.ErrorCode.OK: 
message = "No error occurred.";
break;
case VELTELIX.WebBrowser.ErrorCode.GenericError: 
message = "A generic failure occurred.";
break;
case VELTELIX.WebBrowser.ErrorCode.Canceled: 
message = "The request was canceled.";
break;
case VELTELIX.WebBrowser.ErrorCode.InvalidArgument: 
message = "An argument to the function is incorrect.";
break;
case VELTELIX.WebBrowser.ErrorCode.InvalidHandle: 
message = "The handle or file descriptor is invalid.";
break;
case VELTELIX.WebBrowser.ErrorCode.FileNotFound: 
message = "The file or directory cannot be found.";
break;
case VELTELIX.WebBrowser.ErrorCode.TimedOut: 
message = "An operation timed out.";
break;
case VELTELIX.WebBrowser.ErrorCode.FileTooBig: 
message = "The file is too large.";
break;
case VELTELIX.WebBrowser.ErrorCode.UnexpectedError: 
message = "An unexpected error has ocurred.";
break;
case VELTELIX.WebBrowser.ErrorCode.AccessDenied: 
message = "Permission to access a resource, other than the network, was denied.";
break;
case VELTELIX.WebBrowser.ErrorCode.NotImplemented: 
message = "The operation failed because of unimplemented functionality.";
break;
case VELTELIX.WebBrowser.ErrorCode.ConnectionClosed: 
message = "The connection was closed.";
break;
case VELTELIX.WebBrowser.ErrorCode.ConnectionReset: 
message = "The connection was reset.";
break;
case VELTELIX.WebBrowser.ErrorCode.ConnectionRefused: 
message = "A connection attempt was refused.";
break;
case VELTELIX.WebBrowser.ErrorCode.ConnectionAborted: 
message = "The connection was aborted.";
break;
case VELTELIX.WebBrowser.ErrorCode.ConnectionFailed: 
message = "A connection attempt failed.";
break;
case VELTELIX.WebBrowser.ErrorCode.NameNotResolved: 
message = "The host name could not be resolved.";
break;
case VELTELIX.WebBrowser.ErrorCode.InternetDisconnected: 
message = "The Internet connection has been lost.";
break;
case VELTELIX.WebBrowser.ErrorCode.SSLProtocolError: 
message = "An SSL protocol error occurred.";
break;
case VELTELIX.WebBrowser.ErrorCode.AddressInvalid: 
message = "The IP address or port number is invalid.";
break;
case VELTELIX.WebBrowser.ErrorCode.AddressUnreachable: 
message = "The IP address is unreachable.  This usually means that there is no route to the specified host or network.";
break;
case VELTELIX.WebBrowser.ErrorCode.SSLClientCertificateNeeded: 
message = "The server requested a client certificate for SSL client authentication.";
break;
case VELTELIX.WebBrowser.ErrorCode.TunnelConnectionFailed: 
message = "A tunnel connection through the proxy could not be established.";
break;
case VELTELIX.WebBrowser.ErrorCode.NoSSLVersionsEnabled: 
message = "No SSL protocol versions are enabled.";
break;
case VELTELIX.WebBrowser.ErrorCode.SSLVersionOrCipherMismatch: 
message = "The client and server don't support a common SSL protocol version or cipher suite.";
break;
case VELTELIX.WebBrowser.ErrorCode.SSLRenegotiationRequested: 
message = "The server requested a renegotiation (rehandshake).";
break;
case VELTELIX.WebBrowser.ErrorCode.ConnectionTimeout: 
message = "A connection attempt timed out.";
break;
case VELTELIX.WebBrowser.ErrorCode.HostResolverQueueTooLarge: 
message = "There are too many pending DNS resolves, so a request in the queue was aborted.";
break;
case VELTELIX.WebBrowser.ErrorCode.SocksConnectionFailed: 
message = "Failed establishing a connection to the SOCKS proxy server for a target host.";
break;
case VELTELIX.WebBrowser.ErrorCode.SocksConnectionHostUnreachable: 
message = "The SOCKS proxy server failed establishing connection to the target host because that host is unreachable.";
break;
case VELTELIX.WebBrowser.ErrorCode.NpnNegotiationFailed: 
message = "The request to negotiate an alternate protocol failed.";
break;
case VELTELIX.WebBrowser.ErrorCode.SslNoRenegotiation: 
message = "The peer sent an SSL no_renegotiation alert message.";
break;
case VELTELIX.WebBrowser.ErrorCode.ProxyConnectionFailed: 
message = "Could not create a connection to the proxy server.";
break;
}
// The result is never null or empty: it is either one case's text or the numeric fallback.
return message;
}
} // NetErrorMessages
} // App.Internal
