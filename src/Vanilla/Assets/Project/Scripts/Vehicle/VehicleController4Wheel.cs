/*
 * Four-wheeled controller that adds nothing and takes all its behaviour from
 * VehicleControllerBase.
 */
using UnityEngine;

public class VehicleController4Wheel : VehicleControllerBase {

}
