-- Stand-in: tables of the product's other modules (resources and inventory setup) that the
-- purchasing module reads.
CREATE TABLE Vendor (VendorKey INTEGER PRIMARY KEY AUTOINCREMENT, VendorNumber TEXT);
CREATE TABLE Manufacturer (ManufacturerKey INTEGER PRIMARY KEY AUTOINCREMENT, Code TEXT);
CREATE TABLE UnitOfMeasure (Code TEXT PRIMARY KEY, Description TEXT);
CREATE TABLE PartCatalog (PartCatalogKey INTEGER PRIMARY KEY AUTOINCREMENT, PartNumber TEXT, IsDeleted INTEGER, Description TEXT, StockUnitOfMeasure TEXT);
CREATE TABLE VendorCatalog (VendorCatalogKey INTEGER PRIMARY KEY AUTOINCREMENT, VendorPartNumber TEXT, Vendor INTEGER, IsDeleted INTEGER, PurchaseUnitOfMeasure TEXT, QuantityPerUnitOfPurchase REAL);
CREATE TABLE ManufacturerCatalog (ManufacturerCatalogKey INTEGER PRIMARY KEY AUTOINCREMENT, ManufacturerPartNumber TEXT);
