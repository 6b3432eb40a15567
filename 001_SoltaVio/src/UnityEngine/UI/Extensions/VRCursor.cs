using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/VR Cursor")]
	public class VRCursor : MonoBehaviour
	{
		//Variables to set the position of the cursor according to the camera orientation
		public float xSens;
		public float ySens;

		/// <summary>
		/// Holds only the most recently entered trigger; any trigger exit clears it.
		/// </summary>
		Collider currentCollider;

		void Update ()
		{
			//Get the position of the mouse and set the position of the object   
			Vector3 mousePosition = new Vector3(Input.mousePosition.x * xSens, Input.mousePosition.y * ySens - 1, transform.position.z);
			// z is kept from the current position, so only x and y follow the mouse.
			transform.position = mousePosition;  
			
			//Set the cursor position accordingly
			VRInputModule.cursorPosition = transform.position;

			//If the mouse button is pressed, we take the object that is under the cursor to emulated submit
			if(Input.GetMouseButtonDown(0) && currentCollider)
				VRInputModule.PointerSubmit(currentCollider.gameObject);     
		}

		void OnTriggerEnter(Collider other)
		{
			VRInputModule.PointerEnter(other.gameObject);
			currentCollider = other;
		}

		void OnTriggerExit(Collider other)
		{
			VRInputModule.PointerExit(other.gameObject);
			currentCollider = null;
		}
	}
}
