public class AttackSwitchBase : SwitchBase
{
}
