/// <summary>
/// Payment routes for creating a transaction, purchasing an item and listing crystals, plus
/// transaction, sku and token fields; both nested classes declare no members.
/// </summary>
public class ApiPayment {
		
        public static string CreateTransactionEntryPoint = "/payment/create_transaction";
        public static string PurchaseTransactionEntryPoint = "/payment/purchase_item";
        public static string GetPurchasableItemListEntryPoint = "/payment/crystals";
		
		public string transaction_id;
		public string sku_id;
		public string oauth_token;
		
		public class CreateTransactionApi {
		}
		
		public class CrystalApi {
		}

}
