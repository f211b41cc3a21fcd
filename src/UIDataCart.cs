/*
 * Attaches one bindData value to a UI object so handlers can read it.
 */
using UnityEngine;

public class UIDataCart : MonoBehaviour
{
	public XGlobal.XVariant bindData;	
}
