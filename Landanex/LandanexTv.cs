/*
 * Turns each remote key into a key word and queues it on the shared TvCommandSender, always with
 * type TV so the TV URL template is used.
 */
namespace Landanex
{
    public class LandanexTv : IControl
    {
        public string IP
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }

        public void Up()
        {
            Control("up");
        }

        public void Down()
        {
            Control("down");
        }

        public void Left()
        {
            Control("left");
        }

        public void Right()
        {
            Control("right");
        }

        public void Ok()
        {
            Control("ok");
        }

        public void Back()
        {
            Control("_return");
        }

        public void Home()
        {
            Control("home");
        }

        public void Control(string ctrl)
        {
            // The sender is one shared instance, so its IP is overwritten here; commands still
            // queued are sent to whichever IP was set last.
            var sender = TvCommandSender.GetInstance();
            sender.IP = IP;
            sender.WinXinType = "TV";
            sender.AddCommand(ctrl);
        }
    }
}
