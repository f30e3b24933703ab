/*
 * Creature attack contract split into server attack, client attack, pre-attack and constant-attack
 * start and end, carrying a list of entity effects.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ICreatureAttackBehavior
{
	IList<IEntityEffect> EntityEffects { get; set; }
	bool AttackServer(Vector3 target, Vector3 targetVelocity);
	/// <summary>
	/// doAnimation defaults to true; the server variant returns a bool instead of void.
	/// </summary>
	void AttackClient(Vector3 target, Vector3 targetVelocity, bool doAnimation = true);
	void PreAttack(Vector3 target, Vector3 targetVelocity);
	void BeginConstantAttack();
	void EndConstantAttack();
}
