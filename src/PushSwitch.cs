public class PushSwitch : SwitchBase
{
}
