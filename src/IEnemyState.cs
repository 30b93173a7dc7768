/// <summary>
/// Lifecycle a state implements: Enter once, Update repeatedly, then Exit once when the state is
/// left.
/// </summary>
public interface IEnemyState
{
    void Enter();
    void Update();
    void Exit();
}
