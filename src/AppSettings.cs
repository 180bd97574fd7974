/*
 * Plain holder for two string settings, each defaulting to null.
 */
using System;

namespace PDF_Downgrader15
{
    public class AppSettings
    {
        public String Setting1 { set; get; }
        public String Setting2 { set; get; }
    }
}
