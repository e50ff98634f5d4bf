[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VALLALIN.Tests")]
