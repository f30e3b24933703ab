/*
 * Base class for effects that fade a level toward a target. SetLevel records the target and calls
 * OnLevelEnable the first time a positive level arrives while disabled. Update then lerps the
 * level, passes it to OnUpdateLevelFade, and calls OnLevelDisable once both level and target reach
 * zero. Subclasses override only these hooks.
 */
using UnityEngine;

public class SmoothFadeAmbientEffect<T> : Singleton<T>, IAmbientEffect where T : SmoothFadeAmbientEffect<T>
{
    protected float _level;
    protected float _targetLevel;
    public float FadeSpeed = 1;
    protected bool Enabled;

    public virtual void SetLevel(float level)
    {
        // Repeating the current target does nothing, so the hooks don't fire again.
        if (Mathf.Approximately(level, _targetLevel))
        {
            return;
        }

        // A zero or negative level never enables the effect, but it still becomes the target that
        // a running fade moves toward.
        if (level > 0 && !Enabled)
        {
            Enabled = true;
            OnLevelEnable();
        }

        OnSetLevel(level);
        _targetLevel = level;
    }

    protected virtual void OnSetLevel(float level)
    {
    }

    protected virtual void OnUpdateLevelFade(float level)
    {
    }

    protected virtual void OnLevelDisable()
    {
    }

    protected virtual void OnLevelEnable()
    {
    }

    public virtual void Update()
    {
        if (Enabled)
        {
            // Each frame moves a FadeSpeed × deltaTime share of the remaining gap, so the level
            // only nears the target. Example: FadeSpeed 1 at 60 fps closes about 1.7% per frame.
            _level = Mathf.Lerp(_level, _targetLevel, FadeSpeed * Time.deltaTime);
            // damn floating point errors
            if (_level <= 0.001f && _targetLevel <= 0)
            {
                Enabled = false;
                OnLevelDisable();
            }
            else
            {
                OnUpdateLevelFade(_level);
            }
        }
    }
}
