/*
 * Extends the UI button so that each selection-state change also restyles a child named "Content".
 * In Normal and Highlighted the content sits at y 0 and its Text, Image and Price/ImageCoin
 * children, plus the button's own Image, get full-white RGB. In Pressed and Disabled the content
 * drops by cDeltaY and those colors dim to cGray. Alpha is kept in every case, and any missing
 * child is skipped.
 */
using UnityEngine;
using UnityEngine.UI;


public class MyButton : UnityEngine.UI.Button {
	/// <summary>
	/// Local-space y offset for Content while pressed or disabled; Normal and Highlighted force y
	/// back to 0, so a y set in the editor is overwritten.
	/// </summary>
	const float cDeltaY = -8.0f;
	const float cGray = 0.7f;
	protected override void DoStateTransition(SelectionState state, bool instant) {
		// The base transition runs first, so the recoloring below is applied on top of whatever it
		// set.
		base.DoStateTransition(state, instant);
		// The button Image's raycastTarget acts as a switch: when it is false, colors are left
		// alone and only the content offset changes.
		bool bIsFullColorState = GetComponent<Image>().raycastTarget;
		switch (state) {
		case SelectionState.Normal:
		case SelectionState.Highlighted:
			var content = transform.Find("Content");
			if (content != null) {
				Vector2 p = content.localPosition;
				p.y = 0.0f;
				content.localPosition = p;
				if (bIsFullColorState) {
					var text = content.Find("Text");
					if (text != null) {
						Color c = text.GetComponent<Text>().color;
						c.r = c.g = c.b = 1.0f;
						text.GetComponent<Text>().color = c;
					}
					var image = content.Find("Image");
					if (image != null) {
						Color c = image.GetComponent<Image>().color;
						c.r = c.g = c.b = 1.0f;
						image.GetComponent<Image>().color = c;
					}
					var price = content.Find("Price");
					if (price != null) {
						var imageCoin = price.Find("ImageCoin");
						if (imageCoin != null) {
							Color c = imageCoin.GetComponent<Image>().color;
							c.r = c.g = c.b = 1.0f;
							imageCoin.GetComponent<Image>().color = c;
						}
					}
				}
			}
			if (bIsFullColorState) {
				Color c = GetComponent<Image>().color;
				c.r = c.g = c.b = 1.0f;
				GetComponent<Image>().color = c;
			}
			break;
		case SelectionState.Pressed:
		case SelectionState.Disabled:
			// Reassigns the variable declared in the Normal case, since all switch sections share
			// one scope.
			content = transform.Find("Content");
			if (content != null) {
				Vector2 p = content.localPosition;
				p.y = cDeltaY;
				content.localPosition = p;
				if (bIsFullColorState) {
					var text = content.Find("Text");
					if (text != null) {
						Color c = text.GetComponent<Text>().color;
						c.r = c.g = c.b = cGray;
						text.GetComponent<Text>().color = c;
					}
					var image = content.Find("Image");
					if (image != null) {
						Color c = image.GetComponent<Image>().color;
						c.r = c.g = c.b = cGray;
						image.GetComponent<Image>().color = c;
					}
					var price = content.Find("Price");
					if (price != null) {
						var imageCoin = price.Find("ImageCoin");
						if (imageCoin != null) {
							Color c = imageCoin.GetComponent<Image>().color;
							c.r = c.g = c.b = cGray;
							imageCoin.GetComponent<Image>().color = c;
						}
					}
				}
			}
			if (bIsFullColorState) {
				Color c = GetComponent<Image>().color;
				c.r = c.g = c.b = cGray;
				GetComponent<Image>().color = c;
			}
			break;
		}
	}
}
