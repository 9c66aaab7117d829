/*
 * Declares a JsonParamBase subclass holding four public setting fields, three int and one float.
 */
#pragma warning disable 168
namespace Param.Common {
    
    
    public class CommonData : JsonParamBase {
        
        public int deck_card_num;
        
        public int recovery_timing;
        
        public float recovery_par;
        
        public int default_freemessage_id;
    }
}
#pragma warning restore 168
