namespace VALLALIN.UI.Menu
{
    /// <summary>
    /// The settings buttons; each value is the button's frame in "Textures/Menu/MenuButtons".
    /// </summary>
    enum MainButtons { bvSound, bvMusic, bvPlayername, bvSend }
}
