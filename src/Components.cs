using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory;
using Welririx.Resources;

namespace Welririx.Inventory.MaterialsManagement
{
	#region Enumerations
	/// <summary>
	/// Status of a purchase order, its line items and deliveries; stored as its letter.
	/// </summary>
	public enum PurchaseOrderStatus
	{
		AllOpen = ' ',
		Approved = 'A',
		Cancelled = 'C',
		Closed = 'L',
		Complete = 'M',
		Draft = 'D',
		Open = 'O',
		Submitted = 'S'
	}

	/// <summary>
	/// Type of a purchase order line item; stored as its letter.
	/// </summary>
	public enum PurchaseOrderItemType
	{
		Item = 'I',
		Nonstocked = 'N',
		Registered = 'R'
	}

	/// <summary>
	/// Status of a requisition line; stored as its letter.
	/// </summary>
	public enum RequisitionStatus
	{
		CLOSED = 'L',
		COMPLETE = 'M',
		CANCELLED = 'C',
		DECLINED = 'D'
	}

	/// <summary>
	/// Request type of a requisition line; stored as its letter.
	/// </summary>
	public enum RequisitionRequestType
	{
		MATERIALSREQUEST = 'M'
	}
	#endregion

	#region Interfaces
	public interface IPurchaseOrder
	{
		int PurchaseOrderKey { get; set; }
		PurchaseOrderStatus POStatus { get; set; }
		IVendor Vendor { get; }
		PurchaseOrderLineItemCollection PurchaseOrderLineItems { get; }
		PurchaseOrderDeliveryCollection PurchaseOrderDeliveries { get; }
		Result LoadByKey();
		Result AddPurchaseOrder();
		Result UpdatePurchaseOrder();
		Result DeletePurchaseOrder();
		Result AddRequisitionLineItem(ILineItemSingleCollection lines);
		decimal GetTotalCost();
	}

	public interface IPurchaseOrderLineItem
	{
		int PurchaseOrderLineItemKey { get; set; }
		IPurchaseOrder PurchaseOrder { get; }
		int POLineNumber { get; }
		PurchaseOrderItemType LineItemType { get; set; }
		string LineItemStatus { get; }
		IPartCatalog PartCatalog { get; set; }
		IVendorCatalog VendorPartCatalog { get; }
		IManufacturerCatalog ManufacturerPartCatalog { get; }
		IManufacturer Manufacturer { get; }
		IUnitOfMeasure UnitOfPurchase { get; }
		PurchaseOrderDeliveryCollection PurchaseOrderDeliveries { get; }
		Result LoadByKey();
		Result Clear();
		Result AddPurchaseOrderLineItem();
		Result UpdatePurchaseOrderLineItem();
		Result DeletePurchaseOrderLineItem();
	}

	public interface IPurchaseOrderDelivery
	{
		int PurchaseOrderDeliveryKey { get; set; }
		IPurchaseOrder PurchaseOrder { get; }
		IPurchaseOrderLineItem PurchaseOrderLineItem { get; }
		PurchaseOrderStatus DeliveryStatus { get; }
		int DeliveryNumber { get; }
		DateTime PromiseDate { get; }
		double PartsOrdered { get; }
		double QuantityReceived { get; }
		PurchaseOrderRequestCollection PurchaseOrderRequests { get; }
		Result LoadByKey();
		Result Clear();
		Result AddPurchaseOrderDelivery();
		Result UpdatePurchaseOrderDelivery();
		Result DeletePurchaseOrderDelivery();
		Result ReceiptTransaction(double quantity, double quantityReceived);
		Result ReturnToVendorTransaction(double quantityReturned);
	}

	public interface IPurchaseOrderRequest
	{
		IPurchaseOrderDelivery PurchaseOrderDelivery { get; }
		ILineItemSingle RequisitionLine { get; }
		Result LoadByKey();
		Result Clear();
		Result AddPurchaseOrderRequest();
		Result UpdatePurchaseOrderRequest();
		Result DeletePurchaseOrderRequest();
	}

	/// <summary>
	/// A requisition line.
	/// </summary>
	public interface ILineItemSingle
	{
		int LineItemSingleKey { get; set; }
		Requisition Requisition { get; }
		int LineItem { get; set; }
		RequisitionStatus Status { get; }
		RequisitionRequestType RequestType { get; }
		Result LoadByKey();
		Result LoadByID();
	}

	public interface ILineItemSingleCollection : System.Collections.Generic.IEnumerable<LineItemSingle>
	{
		Result Add(ILineItemSingle line);
	}
	#endregion

	#region Components
	/// <summary>
	/// A purchase order: its vendor, status and dates, with its line items and deliveries.
	/// </summary>
	public class PurchaseOrder : BusinessComponent, IPurchaseOrder
	{
		public int PurchaseOrderKey { get; set; }
		public PurchaseOrderStatus POStatus { get; set; }
		public IVendor Vendor { get; private set; }
		public DateTime NeedByDate { get; set; }
		public string Description { get; set; }
		public string Comments { get; set; }
		public PurchaseOrderLineItemCollection PurchaseOrderLineItems { get; private set; }
		public PurchaseOrderDeliveryCollection PurchaseOrderDeliveries { get; private set; }

		public PurchaseOrder()
		{
			Vendor = new Vendor();
			PurchaseOrderLineItems = new PurchaseOrderLineItemCollection(this);
			PurchaseOrderDeliveries = new PurchaseOrderDeliveryCollection(this);
			Clear();
		}

		/// <summary>
		/// Stores a new order for the vendor whose number is set.
		/// </summary>
		public Result AddPurchaseOrder()
		{
			Result res = Result.Success;
			res += LoadVendor();
			if (res.IsSuccess)
			{
				res += Insert();
			}
			return res;
		}

		/// <summary>
		/// Takes the vendor by the number set; an unknown number fails.
		/// </summary>
		private Result LoadVendor()
		{
			return ComponentRules.Known(this, Vendor.LoadByID(), "vendor " + Vendor.VendorNumber);
		}

		/// <summary>
		/// Stores the order's fields, the vendor taken by its number.
		/// </summary>
		public Result UpdatePurchaseOrder()
		{
			Result res = Result.Success;
			res += LoadVendor();
			if (res.IsSuccess)
			{
				res += Update();
			}
			return res;
		}

		/// <summary>
		/// Deletes the loaded order; one with line items is refused with code 9013999.
		/// </summary>
		public Result DeletePurchaseOrder()
		{
			if (PurchaseOrderLineItems.Count > 0)
			{
				return new Result(this, 9013999, ResultSeverity.Error, "Purchase order " + PurchaseOrderKey + " has line items.");
			}
			return Delete();
		}

		/// <summary>
		/// Puts each requisition line's quantity still to order on this order: a line item with the
		/// line's part, a delivery of that quantity, and a request tying the delivery to the line.
		/// The requisition line's ordered quantity rises by that quantity. The first failure ends the
		/// work and is returned.
		/// </summary>
		public Result AddRequisitionLineItem(ILineItemSingleCollection lines)
		{
			Result res = Result.Success;
			foreach (LineItemSingle line in lines)
			{
				double quantity = line.Quantity - line.QuantityOrdered;
				if (quantity <= 0)
				{
					continue;
				}

				PurchaseOrderLineItem item = new PurchaseOrderLineItem();
				item.PurchaseOrder.PurchaseOrderKey = PurchaseOrderKey;
				item.LineItemType = PurchaseOrderItemType.Item;
				item.PartCatalog = line.PartCatalog;
				item.Description = line.Description;
				item.QuantityOrdered = quantity;
				item.UnitOfPurchase.Code = line.PartCatalog.StockUnitOfMeasure.Code;
				res += item.AddPurchaseOrderLineItem();
				if (!res.IsSuccess)
				{
					return res;
				}

				PurchaseOrderDelivery delivery = new PurchaseOrderDelivery();
				delivery.PurchaseOrder.PurchaseOrderKey = PurchaseOrderKey;
				delivery.PurchaseOrderLineItem.PurchaseOrderLineItemKey = item.PurchaseOrderLineItemKey;
				delivery.PartsOrdered = quantity;
				delivery.PromiseDate = line.NeedDate;
				res += delivery.AddPurchaseOrderDelivery();
				if (!res.IsSuccess)
				{
					return res;
				}

				PurchaseOrderRequest request = new PurchaseOrderRequest();
				request.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = delivery.PurchaseOrderDeliveryKey;
				request.RequisitionLine.LineItemSingleKey = line.LineItemSingleKey;
				request.RequestedQuantity = quantity;
				res += request.AddPurchaseOrderRequest();
				if (!res.IsSuccess)
				{
					return res;
				}

				line.QuantityOrdered += quantity;
				res += line.UpdateQuantityOrdered();
			}
			res += PurchaseOrderLineItems.Load();
			return res;
		}

		/// <summary>
		/// The sum over the line items of unit cost times quantity ordered.
		/// </summary>
		public decimal GetTotalCost()
		{
			decimal total = 0;
			foreach (PurchaseOrderLineItem item in PurchaseOrderLineItems)
			{
				total += item.UnitCost * (decimal)item.QuantityOrdered;
			}
			return total;
		}
	}

	/// <summary>
	/// A line of a purchase order: a part or a service, its units, quantity and cost.
	/// </summary>
	public class PurchaseOrderLineItem : BusinessComponent, IPurchaseOrderLineItem
	{
		public int PurchaseOrderLineItemKey { get; set; }
		public IPurchaseOrder PurchaseOrder { get; private set; }
		public int POLineNumber { get; set; }
		public PurchaseOrderItemType LineItemType { get; set; }
		public string LineItemStatus { get; set; }
		public IPartCatalog PartCatalog { get; set; }
		public string Description { get; set; }
		public IVendorCatalog VendorPartCatalog { get; private set; }
		public IManufacturerCatalog ManufacturerPartCatalog { get; private set; }
		public IManufacturer Manufacturer { get; private set; }
		public IUnitOfMeasure UnitOfPurchase { get; private set; }
		public double QuantityPerUnitOfPurchase { get; set; }
		public double QuantityOrdered { get; set; }
		public decimal UnitCost { get; set; }
		public PurchaseOrderDeliveryCollection PurchaseOrderDeliveries { get; private set; }

		public PurchaseOrderLineItem()
		{
			PurchaseOrder = new PurchaseOrder();
			PartCatalog = new PartCatalog();
			VendorPartCatalog = new VendorCatalog();
			ManufacturerPartCatalog = new ManufacturerCatalog();
			Manufacturer = new Manufacturer();
			UnitOfPurchase = new UnitOfMeasure();
			PurchaseOrderDeliveries = new PurchaseOrderDeliveryCollection(this);
			Clear();
		}

		/// <summary>
		/// Adds the line to its order with the next line number, status Open.
		/// </summary>
		public Result AddPurchaseOrderLineItem()
		{
			Result res = Result.Success;
			res += LoadCatalogs();
			if (res.IsSuccess)
			{
				POLineNumber = ComponentRules.NextNumber("PurchaseOrderLineItem", "POLineNumber", "PurchaseOrder", PurchaseOrder.PurchaseOrderKey);
				LineItemStatus = PurchaseOrderStatus.Open.ToString();
				res += Insert();
			}
			return res;
		}

		/// <summary>
		/// Stores the line's fields, the catalogs taken by what was typed.
		/// </summary>
		public Result UpdatePurchaseOrderLineItem()
		{
			Result res = Result.Success;
			res += LoadCatalogs();
			if (res.IsSuccess)
			{
				res += Update();
			}
			return res;
		}

		/// <summary>
		/// Deletes the line; one with deliveries is refused with code 9015999.
		/// </summary>
		public Result DeletePurchaseOrderLineItem()
		{
			if (PurchaseOrderDeliveries.Count > 0)
			{
				return new Result(this, 9015999, ResultSeverity.Error, "Line item " + PurchaseOrderLineItemKey + " has deliveries.");
			}
			return Delete();
		}

		/// <summary>
		/// Takes the part, manufacturer and vendor part by what was typed; an unknown one fails,
		/// and a blank manufacturer or vendor part is cleared.
		/// </summary>
		private Result LoadCatalogs()
		{
			Result res = Result.Success;
			PartCatalog.IsDeleted = 0;
			if (PartCatalog.PartNumber.Length > 0)
			{
				res += ComponentRules.Known(this, PartCatalog.LoadByID(), "part " + PartCatalog.PartNumber);
			}
			if (Manufacturer.Code.Length > 0)
			{
				res += ComponentRules.Known(this, Manufacturer.LoadByID(), "manufacturer " + Manufacturer.Code);
			}
			else
			{
				res += ((BusinessComponent)Manufacturer).Clear();
			}
			if (VendorPartCatalog.VendorPartNumber.Length > 0)
			{
				res += PurchaseOrder.LoadByKey();
				VendorPartCatalog.Vendor.VendorKey = PurchaseOrder.Vendor.VendorKey;
				VendorPartCatalog.IsDeleted = 0;
				res += ComponentRules.Known(this, VendorPartCatalog.LoadByID(), "vendor part " + VendorPartCatalog.VendorPartNumber);
			}
			else
			{
				res += ((BusinessComponent)VendorPartCatalog).Clear();
			}
			return res;
		}
	}

	/// <summary>
	/// A delivery of a line item: the quantity ordered for a promise date and what was received.
	/// </summary>
	public class PurchaseOrderDelivery : BusinessComponent, IPurchaseOrderDelivery
	{
		public int PurchaseOrderDeliveryKey { get; set; }
		public IPurchaseOrder PurchaseOrder { get; private set; }
		public IPurchaseOrderLineItem PurchaseOrderLineItem { get; private set; }
		public int DeliveryNumber { get; set; }
		public DateTime PromiseDate { get; set; }
		public PurchaseOrderStatus DeliveryStatus { get; set; }
		public double PartsOrdered { get; set; }
		public double QuantityReceived { get; set; }
		public PurchaseOrderRequestCollection PurchaseOrderRequests { get; private set; }

		public PurchaseOrderDelivery()
		{
			PurchaseOrder = new PurchaseOrder();
			PurchaseOrderLineItem = new PurchaseOrderLineItem();
			PurchaseOrderRequests = new PurchaseOrderRequestCollection(this);
			Clear();
		}

		/// <summary>
		/// Adds the delivery to its line with the next delivery number, status Draft.
		/// </summary>
		public Result AddPurchaseOrderDelivery()
		{
			DeliveryNumber = ComponentRules.NextNumber("PurchaseOrderDelivery", "DeliveryNumber", "PurchaseOrderLineItem", PurchaseOrderLineItem.PurchaseOrderLineItemKey);
			DeliveryStatus = PurchaseOrderStatus.Draft;
			return Insert();
		}

		/// <summary>
		/// Stores the delivery's fields.
		/// </summary>
		public Result UpdatePurchaseOrderDelivery()
		{
			return Update();
		}

		/// <summary>
		/// Deletes the delivery; one with received quantity (9017999) or purchase requests
		/// (9017998) is refused.
		/// </summary>
		public Result DeletePurchaseOrderDelivery()
		{
			if (QuantityReceived > 0)
			{
				return new Result(this, 9017999, ResultSeverity.Error, "Delivery " + PurchaseOrderDeliveryKey + " has receipts.");
			}
			if (PurchaseOrderRequests.Count > 0)
			{
				return new Result(this, 9017998, ResultSeverity.Error, "Delivery " + PurchaseOrderDeliveryKey + " has purchase requests.");
			}
			return Delete();
		}

		/// <summary>
		/// Receives a quantity: a delivery received in full becomes Complete, and a line whose
		/// deliveries are all complete becomes Complete.
		/// </summary>
		public Result ReceiptTransaction(double quantity, double quantityReceived)
		{
			QuantityReceived += quantityReceived;
			return SetReceivedStatus();
		}

		/// <summary>
		/// Returns a received quantity to the vendor.
		/// </summary>
		public Result ReturnToVendorTransaction(double quantityReturned)
		{
			QuantityReceived = Math.Max(0, QuantityReceived - quantityReturned);
			return SetReceivedStatus();
		}

		/// <summary>
		/// Sets the delivery's status from what was received, then its line's status from its
		/// deliveries.
		/// </summary>
		private Result SetReceivedStatus()
		{
			Result res = Result.Success;
			if (QuantityReceived >= PartsOrdered)
			{
				DeliveryStatus = PurchaseOrderStatus.Complete;
			}
			else if (DeliveryStatus == PurchaseOrderStatus.Complete)
			{
				DeliveryStatus = PurchaseOrderStatus.Open;
			}
			res += Update();

			PurchaseOrderLineItem line = (PurchaseOrderLineItem)PurchaseOrderLineItem;
			res += line.LoadByKey();
			PurchaseOrderStatus lineStatus = PurchaseOrderStatus.Complete;
			foreach (PurchaseOrderDelivery delivery in line.PurchaseOrderDeliveries)
			{
				if (delivery.DeliveryStatus != PurchaseOrderStatus.Complete)
				{
					lineStatus = PurchaseOrderStatus.Open;
				}
			}
			line.LineItemStatus = lineStatus.ToString();
			res += line.UpdatePurchaseOrderLineItem();
			return res;
		}
	}

	/// <summary>
	/// Ties a requisition line to a delivery.
	/// </summary>
	public class PurchaseOrderRequest : BusinessComponent, IPurchaseOrderRequest
	{
		public int PurchaseOrderRequestKey { get; set; }
		public IPurchaseOrderDelivery PurchaseOrderDelivery { get; private set; }
		public ILineItemSingle RequisitionLine { get; private set; }
		public double RequestedQuantity { get; set; }

		public PurchaseOrderRequest()
		{
			PurchaseOrderDelivery = new PurchaseOrderDelivery();
			RequisitionLine = new LineItemSingle();
			Clear();
		}

		/// <summary>
		/// Loads the request of this delivery and requisition line.
		/// </summary>
		public override Result LoadByKey()
		{
			return LoadWhere(true, "PurchaseOrderDelivery", PurchaseOrderDelivery.PurchaseOrderDeliveryKey, "RequisitionLine", RequisitionLine.LineItemSingleKey);
		}

		/// <summary>
		/// Ties the requisition line to the delivery; a line already tied to it is refused with
		/// code 6011.
		/// </summary>
		public Result AddPurchaseOrderRequest()
		{
			Result res = Result.Success;
			res += RefuseDuplicate();
			if (res.IsSuccess)
			{
				res += Insert();
			}
			return res;
		}

		/// <summary>
		/// Stores the request's fields; a requisition line that another request of the delivery
		/// has is refused with code 6011.
		/// </summary>
		public Result UpdatePurchaseOrderRequest()
		{
			Result res = Result.Success;
			res += RefuseDuplicate();
			if (res.IsSuccess)
			{
				res += Update();
			}
			return res;
		}

		/// <summary>
		/// Fails with code 6011 when another request ties the same requisition line to the delivery.
		/// </summary>
		private Result RefuseDuplicate()
		{
			PurchaseOrderRequest existing = new PurchaseOrderRequest();
			existing.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = PurchaseOrderDelivery.PurchaseOrderDeliveryKey;
			existing.RequisitionLine.LineItemSingleKey = RequisitionLine.LineItemSingleKey;
			if (!existing.LoadByKey().IsNoDataFound && existing.PurchaseOrderRequestKey != PurchaseOrderRequestKey)
			{
				return new Result(this, 6011, ResultSeverity.Error, "Requisition line " + RequisitionLine.LineItemSingleKey + " is already on this delivery.");
			}
			return Result.Success;
		}

		/// <summary>
		/// Deletes the request.
		/// </summary>
		public Result DeletePurchaseOrderRequest()
		{
			return Delete();
		}
	}

	/// <summary>
	/// A requisition, the owner of requisition lines.
	/// </summary>
	public class Requisition : BusinessComponent
	{
		public int RequisitionKey { get; set; }
	}

	/// <summary>
	/// A requisition line: a part requested, the quantity and what is already ordered.
	/// </summary>
	public class LineItemSingle : BusinessComponent, ILineItemSingle
	{
		public int LineItemSingleKey { get; set; }
		public Requisition Requisition { get; private set; }
		public int LineItem { get; set; }
		public RequisitionStatus Status { get; set; }
		public RequisitionRequestType RequestType { get; set; }
		public IPartCatalog PartCatalog { get; private set; }
		public string Description { get; set; }
		public double Quantity { get; set; }
		public double QuantityOrdered { get; set; }
		public DateTime NeedDate { get; set; }

		public LineItemSingle()
		{
			Requisition = new Requisition();
			PartCatalog = new PartCatalog();
			Clear();
		}

		protected override string[] IDFields
		{
			get { return new string[] { "Requisition", "LineItem" }; }
		}

		/// <summary>
		/// Stores the line's ordered quantity.
		/// </summary>
		internal Result UpdateQuantityOrdered()
		{
			return Update();
		}
	}
	#endregion

	#region Rules
	/// <summary>
	/// Rules the components share.
	/// </summary>
	internal static class ComponentRules
	{
		/// <summary>
		/// A load that found nothing becomes an error naming what is unknown.
		/// </summary>
		internal static Result Known(object sender, Result load, string what)
		{
			if (load.IsNoDataFound)
			{
				return new Result(sender, 0, ResultSeverity.Error, "Unknown " + what + ".");
			}
			return load;
		}

		/// <summary>
		/// The next number of a column among the rows of one parent.
		/// </summary>
		internal static int NextNumber(string table, string column, string parentColumn, int parentKey)
		{
			string sql = "SELECT MAX([" + column + "]) FROM [" + table + "] WHERE [" + parentColumn + "] = @p0";
			return Converter.CastToInt(Welririx.Core.Data.Database.Query(sql, parentKey).Rows[0][0]) + 1;
		}
	}
	#endregion

	#region Collections
	/// <summary>
	/// The line items of a purchase order.
	/// </summary>
	public class PurchaseOrderLineItemCollection : ComponentCollection<PurchaseOrderLineItem>
	{
		public PurchaseOrderLineItemCollection(BusinessComponent owner) : base(owner)
		{
		}
	}

	/// <summary>
	/// The deliveries of a purchase order or of a line item.
	/// </summary>
	public class PurchaseOrderDeliveryCollection : ComponentCollection<PurchaseOrderDelivery>
	{
		public PurchaseOrderDeliveryCollection(BusinessComponent owner) : base(owner)
		{
		}

		/// <summary>
		/// Makes the Draft deliveries active (Open).
		/// </summary>
		public Result ActivateDeliveries()
		{
			return SetStatus(PurchaseOrderStatus.Open, PurchaseOrderStatus.Draft);
		}

		/// <summary>
		/// Cancels the Draft and Open deliveries.
		/// </summary>
		public Result CancelDeliveries()
		{
			return SetStatus(PurchaseOrderStatus.Cancelled, PurchaseOrderStatus.Draft, PurchaseOrderStatus.Open);
		}

		/// <summary>
		/// Gives the stored deliveries that are in one of the statuses from the new status; the
		/// others, and what was received, stay as stored.
		/// </summary>
		private Result SetStatus(PurchaseOrderStatus status, params PurchaseOrderStatus[] from)
		{
			Result res = Result.Success;
			res += Load();
			foreach (PurchaseOrderDelivery delivery in this)
			{
				if (Array.IndexOf(from, delivery.DeliveryStatus) >= 0)
				{
					delivery.DeliveryStatus = status;
					res += delivery.UpdatePurchaseOrderDelivery();
				}
			}
			return res;
		}
	}

	/// <summary>
	/// The purchase requests of a delivery.
	/// </summary>
	public class PurchaseOrderRequestCollection : ComponentCollection<PurchaseOrderRequest>
	{
		public PurchaseOrderRequestCollection(BusinessComponent owner) : base(owner)
		{
		}
	}

	/// <summary>
	/// Requisition lines gathered by the Purchase Manager.
	/// </summary>
	public class LineItemSingleCollection : ComponentCollection<LineItemSingle>, ILineItemSingleCollection
	{
		public Result Add(ILineItemSingle line)
		{
			return base.Add((LineItemSingle)line);
		}
	}
	#endregion
}
