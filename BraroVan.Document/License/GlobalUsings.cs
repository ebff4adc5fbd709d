// LicenseStore's callers in BraroVan.Document (PluginRegistry, HomeDashboard, DashboardTiles, the main
// form) name it without a using.
global using BraroVan.License;
