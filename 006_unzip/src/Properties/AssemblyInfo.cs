using System.Runtime.CompilerServices;

// The designer's classes are internal; the tests drive the builders directly.
[assembly: InternalsVisibleTo("Enterprise.Tests")]
