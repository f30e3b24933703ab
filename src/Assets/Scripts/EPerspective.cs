/// <summary>
/// Camera perspective modes; DocumentaryCam implicitly takes the value 2.
/// </summary>
public enum EPerspective
{
    FirstPerson = 0,
    ThirdPerson = 1,
    DocumentaryCam
}
