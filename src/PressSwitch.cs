public class PressSwitch : SwitchBase
{
}
