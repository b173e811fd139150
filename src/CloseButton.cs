/*
 * A Button whose face moves 5 units down while it is pressed or selected, and returns to its
 * resting spot when it is normal or highlighted. The resting position is recorded once in Awake,
 * and each state change moves the button relative to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloseButton : Button
{
    private const float cDeltaY = -5f;
    Vector2 mBasePos_;

    protected override void Awake()
    {
        base.Awake();
        // Any later move of the button is undone by the next Normal or Highlighted transition.
        mBasePos_ = transform.localPosition;
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        // Disabled is not handled, so the button keeps whatever offset it had.
        switch (state)
        {
            case SelectionState.Normal:
            case SelectionState.Highlighted:
                transform.localPosition = mBasePos_;
                break;
            case SelectionState.Pressed:
            case SelectionState.Selected:
                Vector2 clickedFacePos = mBasePos_;
                clickedFacePos.y += cDeltaY;
                transform.localPosition = clickedFacePos;
                break;
        }
    }
}
