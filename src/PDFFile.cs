/*
 * One file-list row: path, PDF version as a decimal like 1.7, and status text.
 */
using System;

namespace PDF_Downgrader15
{
    public class PDFFile
    {
        public String PDF_PATH { get; set; } = "";
        
        public Double PDF_VER { get; set; } = 0;
        
        public String PDF_STATUS { get; set; } = "Ready to Downgrade";
        
        

    }
}
