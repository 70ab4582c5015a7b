/*
 * Script base whose Start delegate disables its owning component, stopping later Update calls.
 */
namespace Libs
{

    public abstract class YcCom : Script
    {
        protected YcCom()
        {
            Start += () => M.enabled = false;
        }
    }
}
