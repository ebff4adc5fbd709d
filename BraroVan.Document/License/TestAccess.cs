// The tests reach the program's internal classes (licence, backup broker, plugin registry) directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BraroVan.Tests")]
