using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Zalnodor.Tests")]
