public delegate void TargetKilledEvent();
