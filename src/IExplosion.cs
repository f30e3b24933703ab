/// <summary>
/// SetData supplies an ExplosionConfiguration and Explode runs the explosion.
/// </summary>
public interface IExplosion
{
	void SetData(ExplosionConfiguration configuration);
	void Explode();
}
