/*
 * Column kinds, from Text at 0 to Image at 5.
 */
namespace RennoFen.GMTool.CommonUtil {
public enum ColumnType : int {      
		Text =0,Number =1,CheckBox =2,ComboBox =3,Button =4,Image =5      
}
   
}
