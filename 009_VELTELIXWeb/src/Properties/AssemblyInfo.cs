using System.Runtime.CompilerServices;

// VELTELIX.Web.Design (006) is VELTELIX.Web's designer: it uses App.Internal's design-time services.
[assembly: InternalsVisibleTo("VELTELIX.Web.Design")]
