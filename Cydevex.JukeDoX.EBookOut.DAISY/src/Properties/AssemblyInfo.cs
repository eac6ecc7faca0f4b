using System.Runtime.CompilerServices;

// The DAISY package is internal; its test reaches it directly.
[assembly: InternalsVisibleTo("Cydevex.Tests")]
