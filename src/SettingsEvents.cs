/*
 * Typed UnityEvents for the settings controls: slider moves, presses and releases, and toggle
 * flips.
 */
using UnityEngine.Events;

public class OnSliderValueChange : UnityEvent<SliderType, float>{}

public class OnToggleValueChange : UnityEvent<bool>{}

public class OnSliderCursorUp : UnityEvent<SliderType>{}

public class OnSliderCursorDown : UnityEvent<SliderType>{}
