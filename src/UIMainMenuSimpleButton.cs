/*
 * Forwards a click message to the named method on the target through SendMessage, passing the
 * optional string only when it is set.
 */
using UnityEngine;

public class UIMainMenuSimpleButton : MonoBehaviour {

	//EditorVisible
	[UnityEngine.SerializeField]	public 		Transform		target;
	[UnityEngine.SerializeField]	public 		string			function;
	[UnityEngine.SerializeField] 	private 	string			optionalParameter;
	
	//Methods
	private void OnClick(){
		if(string.IsNullOrEmpty(optionalParameter)){
			target.SendMessage(function);
		}else{
			target.SendMessage(function, optionalParameter);
		}
	}
}
