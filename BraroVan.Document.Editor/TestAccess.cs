// The tests reach the editor's internal site-wizard client directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BraroVan.Tests")]
