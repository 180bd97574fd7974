/*
 * Lists the PDF files in a chosen folder and sets every file above version 1.5 to version 1.5,
 * saving it in place. The folder path and the two checkbox states are loaded from application
 * settings when the window is built, and saved when it closes. UpdateListwithFolder rebuilds the
 * shared PDFFiles list by reading each file's version with PdfSharp, then binds the list to
 * lstFiles. It runs after the window first renders, after a folder is picked, when the subfolder
 * box is clicked, and after a downgrade. The downgrade uses only the versions from the last scan,
 * so the list must be filled before it can change any file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Xml.XPath;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using PdfSharp;

namespace PDF_Downgrader15
{
    /// <summary>
    /// Interaction logic for FrmMain.xaml
    /// </summary>
    public partial class FrmMain : Window
    {

        /// <summary>
        /// Shared by the scan and the downgrade; each scan clears and refills it, so it holds only
        /// the last scanned folder.
        /// </summary>
        public List<PDFFile> PDFFiles = new List<PDFFile>();
        public FrmMain()
        {
            InitializeComponent();
            // ConfigRead leaves the value unchanged when the stored setting is empty, so each
            // preset of str acts as the default: an empty folder and both boxes checked.
            String str = "";
            ConfigRead("FOLDER", ref str);
            txtFolder.Text = str;
            str = "true";
            ConfigRead("ISSUBFOLDER", ref str);
            // Convert.ToBoolean parses the "True"/"False" text written on closing; any other
            // non-empty text throws here.
            chkIncludesSubFolder.IsChecked = Convert.ToBoolean(str);
            str = "true";
            ConfigRead("ISBACKUP", ref str);
            chkBackUp.IsChecked = Convert.ToBoolean(str);
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ConfigSave("FOLDER", txtFolder.Text);
            ConfigSave("ISSUBFOLDER", chkIncludesSubFolder.IsChecked.ToString());
            ConfigSave("ISBACKUP", chkBackUp.IsChecked.ToString());
        }

        public void ConfigRead(String key, ref String val)  
        {
            // Indexing Settings.Default requires a setting with this name to exist; an unknown key
            // throws.
            String str = PDF_Downgrader15.Properties.Settings.Default[key].ToString();
            if (str != "")
                val = str;
        }


        public void ConfigSave(String key, String val)
        {
            
            // Save runs after each key, so closing the window writes the settings three times.
            PDF_Downgrader15.Properties.Settings.Default[key] = val;
            PDF_Downgrader15.Properties.Settings.Default.Save();
        }

        private void cmdSelectFolder_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog openFileDlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog
            {
                Title = "Select a Working Folder",
                IsFolderPicker = true,
                AddToMostRecentlyUsedList = false,
                AllowNonFileSystemItems = false,
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureReadOnly = false,
                EnsureValidNames = true,
                Multiselect = false,
                ShowPlacesList = true
                
            };
            openFileDlg.DefaultDirectory = openFileDlg.InitialDirectory;

            if (openFileDlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                // With IsFolderPicker set, FileName holds the chosen folder's path.
                txtFolder.Text = openFileDlg.FileName;
                txtFolder.ToolTip = txtFolder.Text;
                UpdateListwithFolder(txtFolder.Text, chkIncludesSubFolder.IsChecked);
            }
        }

        private void UpdateListwithFolder(String folder, Boolean? isIncludeSubFolder) 
        {
            // Clearing first drops the entries of the previous folder before the rescan.
            PDFFiles.Clear();

            List<String> AllFiles = new List<string>();
            if (isIncludeSubFolder == true)
            {
                // AttributesToSkip = 0 replaces the default, which skips hidden and system
                // entries, so these are searched too.
                AllFiles = Directory.GetFiles(folder, "*.pdf", new EnumerationOptions { RecurseSubdirectories = true, AttributesToSkip = 0 }).ToList();
            }
            else
            {
                AllFiles = Directory.GetFiles(folder, "*.pdf").ToList();
            }

            foreach (String pdfFile in AllFiles)
            {
                // The entry is added before the file is opened, so unreadable files still appear;
                // Last() below refers to this entry.
                PDFFiles.Add(new PDFFile() { PDF_PATH = pdfFile  });
                try
                {
                    using (PdfDocument pd = PdfReader.Open(pdfFile, PdfDocumentOpenMode.ReadOnly))
                    {
                        // PdfSharp stores the version as ten times its value, e.g. 17 becomes 1.7;
                        // rounding to one decimal removes floating-point noise.
                        PDFFiles.Last().PDF_VER = Math.Round(pd.Version / 10.0, 1);
                        PDFFiles.Last().PDF_STATUS = "Ready to Downgrade";

                    }
                }
                catch {
                    // Any failure while opening marks the entry; version 0 keeps it out of the
                    // downgrade filter.
                    PDFFiles.Last().PDF_STATUS = "Fail in Reading";
                    PDFFiles.Last().PDF_VER = 0;
                }
            }
            // Assigning the same List instance again would not refresh the view, so clearing
            // ItemsSource first forces it to rebind.
            lstFiles.ItemsSource = null;
            lstFiles.ItemsSource = PDFFiles;
        }

        /// <summary>
        /// Depth-first: adds every file in path, of any extension, then recurses into each
        /// subdirectory, adding to the caller's list.
        /// </summary>
        private void ReturnFilesIncludingSubFolder(String path, List<String> AllFiles)
        {
            String[] subDir = Directory.GetDirectories(path);
            AllFiles.AddRange(Directory.GetFiles(path));
            foreach (String subPath in subDir)
            {
                ReturnFilesIncludingSubFolder(subPath, AllFiles);
            }
        }

        /// <summary>
        /// Rescans only when the text names an existing directory, so a stale saved path is
        /// ignored.
        /// </summary>
        private void chkIncludesSubFolder_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(txtFolder.Text))
            {
                UpdateListwithFolder(txtFolder.Text, chkIncludesSubFolder.IsChecked);
            }
            
        }

        /// <summary>
        /// Loads the list for the saved folder once the window's content has first been rendered.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (Directory.Exists(txtFolder.Text))
            {
                UpdateListwithFolder(txtFolder.Text, chkIncludesSubFolder.IsChecked);
            }
        }

        private void cmdDowngrade_Click(object sender, RoutedEventArgs e)
        {

            // Counts from the last scan; version 1.5 exactly and unreadable entries (0) are
            // excluded, so versions 1.4, 1.7 and 0 give 1.
            int toConverted = PDFFiles.Where(r => r.PDF_VER > 1.5).Select(r => r.PDF_PATH).Count();
            if(toConverted == 0) {
                MessageBox.Show("There is no PDFs whose version is higher than PDF-1.5.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            try
            {
                // Files are handled in list order; an exception ends the loop, and the files
                // already handled stay changed.
                foreach (String fileName in PDFFiles.Where(r => r.PDF_VER > 1.5).Select(r => r.PDF_PATH))
                {
                    if (chkBackUp.IsChecked == true)
                    {
                        // The backup sits beside the source with .backup in place of .pdf, e.g.
                        // a.pdf becomes a.backup; an existing backup is overwritten.
                        File.Copy(fileName, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), System.IO.Path.GetFileNameWithoutExtension(fileName) + ".backup"), true);
                    }
                    
                    PdfDocument pd = PdfReader.Open(fileName, PdfDocumentOpenMode.Modify);
                    // 15 means PDF 1.5 in PdfSharp's tenfold encoding; Save then overwrites the
                    // original file.
                    pd.Version = 15;
                    pd.Save(fileName);

                }
                // The rescan shows the new versions; the message reports the count taken before
                // the loop.
                UpdateListwithFolder(txtFolder.Text, chkIncludesSubFolder.IsChecked);
                MessageBox.Show($"{toConverted} PDFs have been downgraded to PDF-1.5.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Refreshes the list so it shows which files changed before the failure.
                if (Directory.Exists(txtFolder.Text))
                    UpdateListwithFolder(txtFolder.Text, chkIncludesSubFolder.IsChecked);
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }
    }

}
