-- Tables of the purchasing module's components. A nested component is stored as its key in the
-- column named like the property; statuses and types are stored as their letter.
CREATE TABLE PurchaseOrder (
  PurchaseOrderKey INTEGER PRIMARY KEY AUTOINCREMENT,
  Vendor INTEGER,
  POStatus TEXT,
  NeedByDate DATETIME,
  Description TEXT,
  Comments TEXT
);
CREATE TABLE PurchaseOrderLineItem (
  PurchaseOrderLineItemKey INTEGER PRIMARY KEY AUTOINCREMENT,
  PurchaseOrder INTEGER REFERENCES PurchaseOrder,
  POLineNumber INTEGER,
  LineItemType TEXT,
  LineItemStatus TEXT,
  PartCatalog INTEGER,
  Description TEXT,
  VendorPartCatalog INTEGER,
  ManufacturerPartCatalog INTEGER,
  Manufacturer INTEGER,
  UnitOfPurchase TEXT,
  QuantityPerUnitOfPurchase REAL,
  QuantityOrdered REAL,
  UnitCost REAL
);
CREATE TABLE PurchaseOrderDelivery (
  PurchaseOrderDeliveryKey INTEGER PRIMARY KEY AUTOINCREMENT,
  PurchaseOrder INTEGER REFERENCES PurchaseOrder,
  PurchaseOrderLineItem INTEGER REFERENCES PurchaseOrderLineItem,
  DeliveryNumber INTEGER,
  PromiseDate DATETIME,
  DeliveryStatus TEXT,
  PartsOrdered REAL,
  QuantityReceived REAL
);
CREATE TABLE PurchaseOrderRequest (
  PurchaseOrderRequestKey INTEGER PRIMARY KEY AUTOINCREMENT,
  PurchaseOrderDelivery INTEGER REFERENCES PurchaseOrderDelivery,
  RequisitionLine INTEGER REFERENCES LineItemSingle,
  RequestedQuantity REAL
);
CREATE TABLE Requisition (
  RequisitionKey INTEGER PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE LineItemSingle (
  LineItemSingleKey INTEGER PRIMARY KEY AUTOINCREMENT,
  Requisition INTEGER REFERENCES Requisition,
  LineItem INTEGER,
  Status TEXT,
  RequestType TEXT,
  ItemType TEXT,
  StockArea TEXT,
  PartCatalog INTEGER,
  Description TEXT,
  Quantity REAL,
  QuantityOrdered REAL,
  NeedDate DATETIME
);
