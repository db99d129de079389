/*
 * Adds a cancel event to the UI cancel handler, along with settings for how a disabled but
 * highlighted element looks and flags for automatic navigation in each of four directions.
 */
#pragma warning disable 0649

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Rewired.UI.ControlMapper {

	// Needed to send a cancel event
	public interface ICustomSelectable : ICancelHandler {
		Sprite disabledHighlightedSprite {
			get; set;
		}
		Color disabledHighlightedColor {
			get; set;
		}
		string disabledHighlightedTrigger {
			get; set;
		}
		bool autoNavUp {
			get; set;
		}
		bool autoNavDown {
			get; set;
		}
		bool autoNavLeft {
			get; set;
		}
		bool autoNavRight {
			get; set;
		}
		event UnityAction CancelEvent;
	}
}
