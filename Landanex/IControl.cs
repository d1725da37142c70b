/*
 * Remote-control keys; Control sends any key word that has no named method.
 */
namespace Landanex
{
    public interface IControl
    {
        void Up();
        void Down();
        void Left();
        void Right();
        void Ok();
        void Back();
        void Home();
        void Control(string ctrl);
    }
}
