/*
 * Serial-code item data. ItemInput pairs an API result with an item list. ItemData looks up each
 * code's user usage and limit, and computes how many more inputs remain.
 */
namespace Param.ExCode
{
	public class ItemInput
	{
		public Result result;
		public Item[] item_list;
	}

	public class ItemData{
		public UserItem[] user_items;
		public ItemCode[] items_codes;

		/// <summary>
		/// Null entries are skipped, and the first record with a matching item_code_id is returned;
		/// the method returns null when the array is null or nothing matches.
		/// </summary>
		public UserItem getUserItem(int item_code_id){
			if(this.user_items == null){
				return null;
			}

			foreach (UserItem user_item in this.user_items) {
				if(user_item==null){
					continue;
				}
				if(user_item.item_code_id == item_code_id){
					return user_item;
				}
			}
			return null;
		}

		/// <summary>
		///入力可能な残数
		/// </summary>
		public int getRestInputNum(int item_code_id){
			// A limit of 5 with 2 already used gives 3. With no usage record the full limit is
			// returned, and with no code entry the result is 0.
			UserItem now = this.getUserItem(item_code_id);
			ItemCode limit = this.getItemCode(item_code_id);

			if(limit == null){
				return 0;
			}
			// A negative limit_num is passed back unchanged, whatever the usage.
			if(limit.limit_num < 0 || now == null){
				return limit.limit_num;
			}


			return limit.limit_num - now.num;
		}

		/// <summary>
		/// This search works the same way as getUserItem: it skips null entries and returns the
		/// first match or null.
		/// </summary>
		public ItemCode getItemCode(int item_code_id){
			if(this.items_codes == null){
				return null;
			}
			
			foreach (ItemCode item_code in this.items_codes) {
				if(item_code==null){
					continue;
				}
				if(item_code.item_code_id == item_code_id){
					return item_code;
				}
			}
			return null;
		}
	}
}
