/*
 * Hunger rises linearly from 0 at the last meal and reaches 1 after 300 seconds. GetPriority both
 * chooses food and reports priority: 0 until hungry or when no food lies within 60 units,
 * otherwise 2 plus hunger, so waiting longer raises it. Think runs one eat child for the chosen
 * food. Completion resets the meal time, while failure only drops the food so GetPriority searches
 * again.
 */
using UnityEngine;

/// <summary>
/// Root that grows hungry over time and, once hungry, goes to eat the nearest perceived food.
/// </summary>
public class AIActionMaintainNutrition : AIBaseAction, IAIIntention, IIntentionMaintainNutrition
{
    private const float TimeToHungry = 300f;
    private const float FoodRange = 60f;

    private float _lastMeal;
    private ITrackedObject _food;

    public AIActionMaintainNutrition()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _lastMeal = Time.time;
        _food = null;
    }

    private float Hunger
    {
        get { return (Time.time - _lastMeal) / TimeToHungry; }
    }

    public float GetPriority()
    {
        // A food choice is not kept while the creature is not hungry.
        if (Hunger < 1f || _perception == null)
        {
            _food = null;
            return 0f;
        }

        // The current food is kept while it exists, even if other food comes nearer.
        if (_food == null || _food.Equals(null) || _food.GetGameObject() == null)
        {
            _food = null;
            var foods = _perception.GetNearestRelationships(ERelationshipTag.Food, FoodRange);
            for (int i = 0; i < foods.Count; i++)
            {
                // Keys are compared with FoodRange squared, 3600, and the loop stops at the first
                // key beyond it, as in the threat search.
                if (foods.Keys[i] > FoodRange * FoodRange)
                {
                    break;
                }
                var source = foods.Values[i].Source;
                if (source != null && !source.Equals(null) && source.GetGameObject() != null)
                {
                    _food = source;
                    break;
                }
            }
        }

        // Example: 450 seconds after a meal, hunger is 1.5 and priority is 3.5.
        return _food == null ? 0f : 2f + Hunger;
    }

    public void GainFocus()
    {
        _status = EAIActionStatus.Running;
    }

    public void LoseFocus()
    {
        DestroyAction(_childAction);
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        // The food may have been cleared by GetPriority while this root still has focus.
        if (_food == null)
        {
            DestroyAction(_childAction);
            return EThinkSpeed.Normal;
        }

        if (_childAction == null)
        {
            var eatAction = CreateAction<IIntentionEat>();
            if (eatAction == null)
            {
                // With no eat mapping, nothing happens; creation is retried on the next think.
                return EThinkSpeed.Normal;
            }
            eatAction.SetData(_food);
            _childAction = eatAction;
        }

        var thinkSpeed = _childAction.Think(deltaTime);
        switch (_childAction.GetStatus())
        {
            case EAIActionStatus.Completed:
                _lastMeal = Time.time;
                _food = null;
                DestroyAction(_childAction);
                return EThinkSpeed.Frame;
            case EAIActionStatus.Impossible:
                _food = null;
                DestroyAction(_childAction);
                return EThinkSpeed.Normal;
            default:
                return thinkSpeed;
        }
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Hunger:{0}", Hunger.ToString("F"));
    }
}
