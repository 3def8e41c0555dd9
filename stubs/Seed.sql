-- Stand-in: rows the other modules and the requisition module would have entered. Keys start at 2
-- (keys 0 and 1 are never records).
INSERT INTO sqlite_sequence (name, seq) VALUES ('Vendor', 1), ('Manufacturer', 1), ('PartCatalog', 1), ('VendorCatalog', 1),
  ('ManufacturerCatalog', 1), ('Requisition', 1), ('LineItemSingle', 1), ('PurchaseOrder', 1), ('PurchaseOrderLineItem', 1),
  ('PurchaseOrderDelivery', 1), ('PurchaseOrderRequest', 1);
INSERT INTO Vendor (VendorNumber) VALUES ('V100'), ('V200');
INSERT INTO Manufacturer (Code) VALUES ('M10');
INSERT INTO UnitOfMeasure (Code, Description) VALUES ('EA', 'Each'), ('BOX', 'Box'), ('CS', 'Case');
INSERT INTO PartCatalog (PartNumber, IsDeleted, Description, StockUnitOfMeasure) VALUES
  ('P-100', 0, 'Hex bolt 10 mm', 'EA'), ('P-200', 0, 'Safety gloves', 'BOX'), ('P-300', 1, 'Old gasket', 'EA');
INSERT INTO VendorCatalog (VendorPartNumber, Vendor, IsDeleted, PurchaseUnitOfMeasure, QuantityPerUnitOfPurchase) VALUES
  ('AC-100', 2, 0, 'BOX', 50), ('AC-200', 2, 0, 'CS', 12);
INSERT INTO ManufacturerCatalog (ManufacturerPartNumber) VALUES ('NW-100');
INSERT INTO Requisition (RequisitionKey) VALUES (2), (3);
-- Requisition lines: status A/O/E and request type P are still to order; the others are kept out by a filter.
INSERT INTO LineItemSingle (Requisition, LineItem, Status, RequestType, ItemType, StockArea, PartCatalog, Description, Quantity, QuantityOrdered, NeedDate) VALUES
  (2, 1, 'A', 'P', 'I', 'MAIN', 2, 'Hex bolt 10 mm', 12, 5, '2026-03-01 00:00:00'),
  (2, 2, 'O', 'P', 'I', 'MAIN', 3, 'Safety gloves', 4, 0, '2026-04-15 00:00:00'),
  (2, 3, 'E', 'P', 'I', 'EAST', 2, 'Hex bolt 10 mm', 20, 0, '2026-06-30 00:00:00'),
  (2, 4, 'L', 'P', 'I', 'MAIN', 2, 'Hex bolt 10 mm (closed)', 8, 0, '2026-03-10 00:00:00'),
  (3, 1, 'A', 'M', 'I', 'MAIN', 3, 'Safety gloves (materials request)', 6, 0, '2026-03-20 00:00:00'),
  (3, 2, 'O', 'P', 'I', 'MAIN', 2, 'Hex bolt 10 mm (fully ordered)', 10, 10, '2026-04-01 00:00:00'),
  (3, 3, 'C', 'M', 'I', 'MAIN', 2, 'Hex bolt 10 mm (cancelled request)', 3, 0, '2026-05-01 00:00:00');
