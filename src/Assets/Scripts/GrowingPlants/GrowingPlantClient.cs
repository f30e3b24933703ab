/*
 * Client-side plant visuals that show one stage object at a time, chosen by time since planting.
 * Time is measured locally until the server's SyncP RPC rebases it on server time. Growth is
 * checked on slow updates, once at spawn and once just after full growth, and the plant stops
 * updating when ripe.
 */
using UnityEngine;
using UnityEngine.Events;
using uLink;

public class GrowingPlantClient : SlowUpdater {
    public float MaxGrowthTime;
    public GameObject[] Stages;
    private float _timePlanted;
    private float _stageLength;
    [SerializeField]
    private int _currentStage;
    private bool _isRipe;
    public bool SetScale;
    public float[] Scales;

    public UnityEvent OnRipe;

    public bool RandomYRotation;

    public override void OnNetInstantiate() {
        // Stages are spaced evenly, with the last stage reached at MaxGrowthTime; for example, 60
        // s and 4 stages give 20 s per stage. A single stage divides by zero, giving infinity, so
        // that stage shows at once and counts as ripe.
        _stageLength = MaxGrowthTime / (Stages.Length - 1);
        // Setting -1 forces the first UpdateGrowth call to treat stage 0 as a change and activate
        // it.
        _currentStage = -1;
        _isRipe = false;
        _timePlanted = Time.time;
        for (int i = 0; i < Stages.Length; i++) {
            Stages[i].SetActive(false);
        }
        UpdateGrowth();
        if (RandomYRotation) {
            var rot = Quaternion.Euler(new Vector3(0, Random.Range(0,360), 0));
            for (int i = 0; i < Stages.Length; i++) {
                Stages[i].transform.localRotation = rot;
            }
        }
        // This schedules one extra check after full growth, independent of slow-update ticks.
        Invoke("UpdateGrowth", MaxGrowthTime + 0.5f);
        base.OnNetInstantiate();
    }

    private float _lastCost;

    public override float SlowUpdate( float tickSizes ) {
        if (_isRipe) return 0;
        UpdateGrowth();
        return _lastCost;
    }

    private void UpdateGrowth() {
        var dT = Time.time - _timePlanted;
        // At 45 s with 20 s stages, (int)2.25 = 2; the Min keeps late times on the last stage.
        var stage = Mathf.Min(Stages.Length - 1, (int)(dT / _stageLength));
        if (_currentStage != stage) {
            _currentStage = stage;
            for (int i = Stages.Length - 1; i >= 0; i--) {
                if (i != stage) {
                    Stages[i].SetActive(false);
                }
            }

            Stages[_currentStage].SetActive(true);
            if (SetScale) {
                // When SetScale is on, Scales needs an entry for every stage index.
                Stages[_currentStage].transform.localScale = Vector3.one * Scales[_currentStage];
            }

            if (_currentStage == Stages.Length - 1) {
                _isRipe = true;
                OnRipe.Invoke();
            }
            // This returns 5 on ticks that switch stages and 2 on ticks that do not; once ripe,
            // SlowUpdate returns 0.
            _lastCost = 5;
        }
        else {
            _lastCost = 2;
        }
    }

    [RPC]
    public void SyncP( float timePlanted ) {
        // The sender passes planting time in server time, so the offset from server now is applied
        // to local Time.time; planted at server 1000 with server now 1030 gives Time.time − 30.
        // Resetting the stage and ripe flags lets OnRipe fire again if the rebased time reaches
        // the last stage.
        _timePlanted = Time.time + (float)(timePlanted - NetworkTime.serverTime);

        _isRipe = false;
        _currentStage = -1;
        UpdateGrowth();
    }
}
