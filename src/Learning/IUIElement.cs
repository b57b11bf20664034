/*
 * A UI action that can be carried out and later reversed.
 */
namespace Learning
{
    public interface IUIElement
    {
        public void Execute();
        public void Undo();
    }
}
