/*
 * Shows the barcode texture that LocalData returns for a coupon's Index on this GameObject's
 * RawImage.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIBarcode : MonoBehaviour {

	RawImage _rImg;
	
	public Text _discountType;

	void Start()
	{
		_rImg = GetComponent<RawImage>();
	}
	
	public void Load(Coupon.CouponData coupon)
	{
            // Load can run before Start, so the RawImage is fetched here if it is still unset.
            if (_rImg == null) _rImg = GetComponent<RawImage>();
            Texture2D bcode = LocalData.GetBarcodeImage(coupon.Index);
            _rImg.texture = bcode;
			Debug.Log("Barcode");

    }
}
