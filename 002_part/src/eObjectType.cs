/// <summary>
/// What a pool holds; Particle and Sound elements return when they stop playing.
/// </summary>
public enum eObjectType
{
	GameObject,
	Object,
	Particle,
	Sound,
}
