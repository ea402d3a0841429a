/*
 * Plain holders for alarm and command definitions read as strings. AlarmItem keeps an alarm's
 * number, type, name, segment, display and board text, and also exposes the number as an integer.
 * CommandsItem pairs a name with a command number string.
 */
using System;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data
{
    public class AlarmItem
    {
        private string no;
        public string No
        {
            get { return no; }
            set
            {
                this.no = value;
                // The raw text is always stored, but NoValue changes only when the text parses as
                // a 32-bit integer. For example, "12" gives 12, while "A1", null or an
                // out-of-range number leave the previous value, which is 0 if no parse has
                // succeeded.
                Int32 num = 0;
                if (Int32.TryParse(value, out num))
                {
                    this.noValue_ = num;
                }
            }
        }

        /// <summary>
        /// Written only by the No setter.
        /// </summary>
        int noValue_;
        public int NoValue
        {
            get { return this.noValue_; }
        }

        private string type;
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string seg;
        public string Seg
        {
            get { return seg; }
            set { seg = value; }
        }

        private string disp;
        public string Disp
        {
            get { return disp; }
            set { disp = value; }
        }

        private string ex_board;
        public string Ex_board
        {
            get { return ex_board; }
            set { ex_board = value; }
        }

        private string ex_board_type;
        public string Ex_board_type
        {
            get { return ex_board_type; }
            set { ex_board_type = value; }
        }
    }

    public class CommandsItem
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string command_no;
        public string Command_no
        {
            get { return command_no; }
            set { command_no = value; }
        }
    }
}
