/*
 * Contract for receiving a FrameRecept pushed by an observed subject.
 */
using CrossCutting.Settings;

namespace CrossCutting.Patterns.ObserverPattern;

public interface IObserver
{
    void Update(FrameRecept frameRecept);
}
