/*
 * Declares what a Rewired control-mapper selectable adds to cancel handling: a sprite, colour and
 * trigger for the disabled-highlighted state, an auto-navigation switch for each direction, and a
 * cancel event.
 */
using UnityEngine;
using UnityEngine.EventSystems;             
using UnityEngine.Events;

namespace Rewired.UI.ControlMapper {
    public interface ICustomSelectable : ICancelHandler {
        Sprite disabledHighlightedSprite { get; set; }
        Color disabledHighlightedColor { get; set; }
        string disabledHighlightedTrigger { get; set; }

        bool autoNavUp { get; set; }
        bool autoNavDown { get; set; }
        bool autoNavLeft { get; set; }
        bool autoNavRight { get; set; }

        /// <summary>
        /// UnityEvent that gets fired when the element is canceled.
        /// </summary>
        event UnityAction CancelEvent;
    }
}
