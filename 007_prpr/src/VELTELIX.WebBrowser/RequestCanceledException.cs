/*
 * Exception for a canceled request that only internal code can construct.
 */
namespace VELTELIX.WebBrowser {
  public class RequestCanceledException : System.Exception {
    internal RequestCanceledException() : base("The request was canceled.") { }
  }
}
