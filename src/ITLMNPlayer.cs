using System.Collections.Generic;

/// <summary>
/// A seat at the Tiến Lên table: its turn countdown, laying out played cards, and filling and clearing its info.
/// </summary>
public interface ITLMNPlayer
{
    void CountDownTime();
    void StopCountDownTime();
    void SendCard(List<Card> _cards);
    void SetInfo(string[] _info);
    void Reset();
}
