// Stand-in for the product's other modules whose components the purchasing applets use: the
// inventory setup (parts, units of measure, vendor and manufacturer catalogs) and the resources
// (vendors, manufacturers). Their tables are in StubSchema.sql; those modules are not to be had.
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources
{
	public interface IVendor
	{
		int VendorKey { get; set; }
		string VendorNumber { get; set; }
		Result LoadByID();
	}

	public class Vendor : BusinessComponent, IVendor
	{
		public int VendorKey { get; set; }
		public string VendorNumber { get; set; }
		protected override string[] IDFields { get { return new[] { "VendorNumber" }; } }
	}

	public interface IManufacturer
	{
		string Code { get; set; }
		Result LoadByID();
	}

	public class Manufacturer : BusinessComponent, IManufacturer
	{
		public int ManufacturerKey { get; set; }
		public string Code { get; set; }
		protected override string[] IDFields { get { return new[] { "Code" }; } }
	}
}

namespace Welririx.Inventory
{
	public interface IUnitOfMeasure
	{
		string Code { get; set; }
		Result LoadByKey();
	}

	/// <summary>A unit of measure; its code is its key.</summary>
	public class UnitOfMeasure : BusinessComponent, IUnitOfMeasure
	{
		public string Code { get; set; }
		public string Description { get; set; }
		protected internal override string KeyName { get { return "Code"; } }
	}

	public interface IPartCatalog
	{
		string PartNumber { get; set; }
		int IsDeleted { get; set; }
		string Description { get; }
		IUnitOfMeasure StockUnitOfMeasure { get; }
		Result LoadByID();
	}

	public class PartCatalog : BusinessComponent, IPartCatalog
	{
		public int PartCatalogKey { get; set; }
		public string PartNumber { get; set; }
		public int IsDeleted { get; set; }
		public string Description { get; set; }
		public IUnitOfMeasure StockUnitOfMeasure { get; private set; }
		public PartCatalog() { StockUnitOfMeasure = new UnitOfMeasure(); }
		protected override string[] IDFields { get { return new[] { "PartNumber", "IsDeleted" }; } }
	}

	public interface IVendorCatalog
	{
		int VendorCatalogKey { get; set; }
		string VendorPartNumber { get; set; }
		int IsDeleted { get; set; }
		Welririx.Resources.IVendor Vendor { get; }
		IUnitOfMeasure PurchaseUnitOfMeasure { get; }
		double QuantityPerUnitOfPurchase { get; }
		Result LoadByKey();
		Result LoadByID();
	}

	/// <summary>A vendor's part: keyed by vendor part number and vendor.</summary>
	public class VendorCatalog : BusinessComponent, IVendorCatalog
	{
		public int VendorCatalogKey { get; set; }
		public string VendorPartNumber { get; set; }
		public int IsDeleted { get; set; }
		public Welririx.Resources.IVendor Vendor { get; private set; }
		public IUnitOfMeasure PurchaseUnitOfMeasure { get; private set; }
		public double QuantityPerUnitOfPurchase { get; set; }
		public VendorCatalog() { Vendor = new Welririx.Resources.Vendor(); PurchaseUnitOfMeasure = new UnitOfMeasure(); }
		protected override string[] IDFields { get { return new[] { "VendorPartNumber", "Vendor", "IsDeleted" }; } }
	}

	public interface IManufacturerCatalog
	{
		string ManufacturerPartNumber { get; set; }
		Result LoadByID();
	}

	public class ManufacturerCatalog : BusinessComponent, IManufacturerCatalog
	{
		public int ManufacturerCatalogKey { get; set; }
		public string ManufacturerPartNumber { get; set; }
		protected override string[] IDFields { get { return new[] { "ManufacturerPartNumber" }; } }
	}
}
