/// <summary>
/// 可交互设备：每个设备都能给出玩家靠近时的应答
/// </summary>
public interface IDevice
{
    string PlayerRespondStr();
}
