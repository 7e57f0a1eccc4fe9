/*
 * Contract for registering and removing IObserver instances that receive updates.
 */
namespace CrossCutting.Patterns.ObserverPattern;

public interface ISubject
{
    void Attach(IObserver observer);
    void Detach(IObserver observer);
}
