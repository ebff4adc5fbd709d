using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;
using Microsoft.Web.WebView2.WinForms;

namespace BraroVan.Document;

public partial class FormDocExplorer
{
    #region Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDocExplorer));
        contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
        menuImportLocalFolder = new System.Windows.Forms.ToolStripMenuItem();
        mainImportMyFavorite = new System.Windows.Forms.ToolStripMenuItem();
        menuNewFolder = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
        BelmeTraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        statusStrip1 = new System.Windows.Forms.StatusStrip();
        statusFullPath = new System.Windows.Forms.ToolStripStatusLabel();
        statusFileType = new System.Windows.Forms.ToolStripStatusLabel();
        statusSaveType = new System.Windows.Forms.ToolStripStatusLabel();
        statusFileSize = new System.Windows.Forms.ToolStripStatusLabel();
        statusModifyDate = new System.Windows.Forms.ToolStripStatusLabel();
        statusUpdate = new System.Windows.Forms.ToolStripStatusLabel();
        panSummaryHeader = new System.Windows.Forms.Panel();
        txtFileDesc = new System.Windows.Forms.TextBox();
        panSummaryProgress = new System.Windows.Forms.Panel();
        lblSummaryProgressText = new System.Windows.Forms.Label();
        lblSummaryFailedCount = new System.Windows.Forms.Label();
        btnSummaryRetry = new System.Windows.Forms.Button();
        menuStrip1 = new System.Windows.Forms.MenuStrip();
        mainMenuFile = new System.Windows.Forms.ToolStripMenuItem();
        mainNewProject = new System.Windows.Forms.ToolStripMenuItem();
        mainOpenProject = new System.Windows.Forms.ToolStripMenuItem();
        mainSaveAsProject = new System.Windows.Forms.ToolStripMenuItem();
        mainExit = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
        LogoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        mainMenuPlugins = new System.Windows.Forms.ToolStripMenuItem();
        mainManagePlugins = new System.Windows.Forms.ToolStripMenuItem();
        mainMenuHelp = new System.Windows.Forms.ToolStripMenuItem();
        mainHelp = new System.Windows.Forms.ToolStripMenuItem();
        helpmainmenuOption = new System.Windows.Forms.ToolStripMenuItem();
        mainAbout = new System.Windows.Forms.ToolStripMenuItem();
        mainCheckUpdates = new System.Windows.Forms.ToolStripMenuItem();
        imageList1 = new System.Windows.Forms.ImageList(components);
        openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
        contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(components);
        menuImport = new System.Windows.Forms.ToolStripMenuItem();
        subImportMyFavorite = new System.Windows.Forms.ToolStripMenuItem();
        menuImportFiles = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
        toolStripMenuPaste = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        menuCurrentSort = new System.Windows.Forms.ToolStripMenuItem();
        toolStripMenuFileName = new System.Windows.Forms.ToolStripMenuItem();
        menuSortByType = new System.Windows.Forms.ToolStripMenuItem();
        menuSortBySize = new System.Windows.Forms.ToolStripMenuItem();
        menuSortByDate = new System.Windows.Forms.ToolStripMenuItem();
        menuUpdateFolder = new System.Windows.Forms.ToolStripMenuItem();
        menuCreateNewFolder = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        menuDeleteFolder = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
        contextMenuStrip3 = new System.Windows.Forms.ContextMenuStrip(components);
        toolMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
        toolStripAddNewsPage = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
        toolStripModifyFile = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
        toolStripMenuItemDefaultOpenway = new System.Windows.Forms.ToolStripMenuItem();
        toolStripCopyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
        menuRemoveFromDb = new System.Windows.Forms.ToolStripMenuItem();
        menuDeleteCurrentFile = new System.Windows.Forms.ToolStripMenuItem();
        labVersion = new System.Windows.Forms.Label();
        lnkBuy = new System.Windows.Forms.LinkLabel();
        chkSelectByRight = new System.Windows.Forms.CheckBox();
        label1 = new System.Windows.Forms.Label();
        comWaiting = new System.Windows.Forms.ComboBox();
        webBrowser2 = new WebView2();
        splitContainer1 = new System.Windows.Forms.SplitContainer();
        treeView1 = new System.Windows.Forms.TreeView();
        textBox1 = new System.Windows.Forms.TextBox();
        webBrowser1 = new WebView2();
        panel1 = new System.Windows.Forms.Panel();
        webBrowser3 = new WebView2();
        chkKeySelection = new System.Windows.Forms.CheckBox();
        toolStripMenuItemSearch = new System.Windows.Forms.ToolStripMenuItem();

	contextMenuStrip1.SuspendLayout();
	statusStrip1.SuspendLayout();
	menuStrip1.SuspendLayout();
	contextMenuStrip2.SuspendLayout();
	contextMenuStrip3.SuspendLayout();
	((ISupportInitialize)splitContainer1).BeginInit();
	splitContainer1.Panel1.SuspendLayout();
	splitContainer1.Panel2.SuspendLayout();
	splitContainer1.SuspendLayout();
	panel1.SuspendLayout();
	SuspendLayout();
	// 
	// contextMenuStrip1
	// 
	contextMenuStrip1.Items.AddRange(new ToolStripItem[] { menuImportLocalFolder, mainImportMyFavorite, menuNewFolder, toolStripSeparator9, BelmeTraToolStripMenuItem });
	contextMenuStrip1.Name = "contextMenuStrip1";
	contextMenuStrip1.Size = new System.Drawing.Size(171, 98);
	// 
	// menuImportLocalFolder
	// 
	menuImportLocalFolder.Name = "menuImportLocalFolder";
	menuImportLocalFolder.Size = new System.Drawing.Size(170, 22);
	resources.ApplyResources(menuImportLocalFolder, "menuImportLocalFolder");
	menuImportLocalFolder.Click += menuImportLocalFolder_Click;
	// 
	// mainImportMyFavorite
	// 
	mainImportMyFavorite.Name = "mainImportMyFavorite";
	mainImportMyFavorite.Size = new System.Drawing.Size(170, 22);
	resources.ApplyResources(mainImportMyFavorite, "mainImportMyFavorite");
	mainImportMyFavorite.Click += mainImportMyFavorite_Click;
	// 
	// menuNewFolder
	// 
	menuNewFolder.Name = "menuNewFolder";
	menuNewFolder.Size = new System.Drawing.Size(170, 22);
	resources.ApplyResources(menuNewFolder, "menuNewFolder");
	menuNewFolder.Click += menuNewFolder_Click;
	// 
	// toolStripSeparator9
	// 
	toolStripSeparator9.Name = "toolStripSeparator9";
	toolStripSeparator9.Size = new System.Drawing.Size(167, 6);
	// 
	// BelmeTraToolStripMenuItem
	// 
	BelmeTraToolStripMenuItem.Name = "BelmeTraToolStripMenuItem";
	BelmeTraToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
	resources.ApplyResources(BelmeTraToolStripMenuItem, "BelmeTraToolStripMenuItem");
	BelmeTraToolStripMenuItem.Click += BelmeTraToolStripMenuItem_Click;
	// 
	// statusStrip1
	// 
	statusStrip1.BackColor = System.Drawing.SystemColors.Control;
	statusStrip1.Items.AddRange(new ToolStripItem[] { statusFullPath, statusFileType, statusSaveType, statusFileSize, statusModifyDate, statusUpdate });
	statusStrip1.Location = new System.Drawing.Point(0, 740);
	statusStrip1.Name = "statusStrip1";
	statusStrip1.Size = new System.Drawing.Size(1064, 22);
	statusStrip1.TabIndex = 0;
	statusStrip1.Text = "statusStrip1";
	// 
	// statusFullPath
	// 
	statusFullPath.AutoSize = false;
	statusFullPath.Name = "statusFullPath";
	statusFullPath.Size = new System.Drawing.Size(300, 17);
	statusFullPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	// 
	// statusFileType
	// 
	statusFileType.AutoSize = false;
	statusFileType.Name = "statusFileType";
	statusFileType.Size = new System.Drawing.Size(100, 17);
	// 
	// statusSaveType
	// 
	statusSaveType.AutoSize = false;
	statusSaveType.Image = (System.Drawing.Image)resources.GetObject("statusSaveType.Image");
	statusSaveType.Name = "statusSaveType";
	statusSaveType.Size = new System.Drawing.Size(50, 17);
	// 
	// statusFileSize
	// 
	statusFileSize.AutoSize = false;
	statusFileSize.Name = "statusFileSize";
	statusFileSize.Size = new System.Drawing.Size(200, 17);
	// 
	// statusModifyDate
	// 
	statusModifyDate.AutoSize = false;
	statusModifyDate.Name = "statusModifyDate";
	statusModifyDate.Size = new System.Drawing.Size(265, 17);
	statusModifyDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	// 
	// statusUpdate
	// 
	statusUpdate.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
	statusUpdate.ForeColor = System.Drawing.Color.FromArgb(10, 108, 255);
	statusUpdate.IsLink = true;
	statusUpdate.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
	statusUpdate.Name = "statusUpdate";
	statusUpdate.Size = new System.Drawing.Size(0, 17);
	statusUpdate.Visible = false;
	statusUpdate.Click += statusUpdate_Click;
	// 
	// menuStrip1
	// 
	menuStrip1.Items.AddRange(new ToolStripItem[] { mainMenuFile, mainMenuPlugins, mainMenuHelp });
	menuStrip1.Location = new System.Drawing.Point(0, 0);
	menuStrip1.Name = "menuStrip1";
	menuStrip1.Size = new System.Drawing.Size(1064, 24);
	menuStrip1.TabIndex = 1;
	menuStrip1.Text = "menuStrip1";
	// 
	// mainMenuFile
	// 
	mainMenuFile.DropDownItems.AddRange(new ToolStripItem[] { mainNewProject, mainOpenProject, mainSaveAsProject, mainExit, toolStripSeparator8, LogoutToolStripMenuItem });
	mainMenuFile.Name = "mainMenuFile";
	mainMenuFile.Size = new System.Drawing.Size(43, 20);
	resources.ApplyResources(mainMenuFile, "mainMenuFile");
	// 
	// mainNewProject
	// 
	mainNewProject.Image = (System.Drawing.Image)resources.GetObject("mainNewProject.Image");
	mainNewProject.Name = "mainNewProject";
	mainNewProject.Size = new System.Drawing.Size(152, 22);
	resources.ApplyResources(mainNewProject, "mainNewProject");
	mainNewProject.Click += mainNewProject_Click;
	// 
	// mainOpenProject
	// 
	mainOpenProject.Image = (System.Drawing.Image)resources.GetObject("mainOpenProject.Image");
	mainOpenProject.Name = "mainOpenProject";
	mainOpenProject.Size = new System.Drawing.Size(152, 22);
	resources.ApplyResources(mainOpenProject, "mainOpenProject");
	mainOpenProject.Click += mainOpenProject_Click;
	// 
	// mainSaveAsProject
	// 
	mainSaveAsProject.Image = (System.Drawing.Image)resources.GetObject("mainSaveAsProject.Image");
	mainSaveAsProject.Name = "mainSaveAsProject";
	mainSaveAsProject.Size = new System.Drawing.Size(152, 22);
	resources.ApplyResources(mainSaveAsProject, "mainSaveAsProject");
	mainSaveAsProject.Click += mainSaveAsProject_Click;
	// 
	// mainExit
	// 
	mainExit.Image = (System.Drawing.Image)resources.GetObject("mainExit.Image");
	mainExit.Name = "mainExit";
	mainExit.Size = new System.Drawing.Size(152, 22);
	resources.ApplyResources(mainExit, "mainExit");
	mainExit.Click += mainExit_Click;
	//
	//toolStripSeparator8
	//
	toolStripSeparator8.Name = "toolStripSeparator8";
	toolStripSeparator8.Size = new System.Drawing.Size(149, 6);
	// 
	// LogoutToolStripMenuItem
	// 
	LogoutToolStripMenuItem.Name = "LogoutToolStripMenuItem";
	LogoutToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
	resources.ApplyResources(LogoutToolStripMenuItem, "LogoutToolStripMenuItem");
	LogoutToolStripMenuItem.Click += LogoutToolStripMenuItem_Click;
	// 
	// mainMenuPlugins
	//
	mainMenuPlugins.DropDownItems.AddRange(new ToolStripItem[] { mainManagePlugins });
	mainMenuPlugins.Name = "mainMenuPlugins";
	mainMenuPlugins.Size = new System.Drawing.Size(60, 20);
	mainMenuPlugins.Text = Strings.Menu_Plugins;
	// 
	// mainManagePlugins
	// 
	mainManagePlugins.Name = "mainManagePlugins";
	mainManagePlugins.Size = new System.Drawing.Size(180, 22);
	mainManagePlugins.Text = Strings.Menu_ManagePlugins;
	mainManagePlugins.Click += mainManagePlugins_Click;
	// 
	// mainMenuHelp
	// 
	mainMenuHelp.DropDownItems.AddRange(new ToolStripItem[] { mainHelp, helpmainmenuOption, mainCheckUpdates, mainAbout });
	mainMenuHelp.Name = "mainMenuHelp";
	mainMenuHelp.Size = new System.Drawing.Size(43, 20);
	resources.ApplyResources(mainMenuHelp, "mainMenuHelp");
	// 
	// mainHelp
	// 
	mainHelp.Image = (System.Drawing.Image)resources.GetObject("mainHelp.Image");
	mainHelp.Name = "mainHelp";
	mainHelp.Size = new System.Drawing.Size(122, 22);
	resources.ApplyResources(mainHelp, "mainHelp");
	mainHelp.Click += mainHelp_Click;
	// 
	// helpmainmenuOption
	// 
	helpmainmenuOption.Name = "helpmainmenuOption";
	helpmainmenuOption.Size = new System.Drawing.Size(122, 22);
	resources.ApplyResources(helpmainmenuOption, "helpmainmenuOption");
	helpmainmenuOption.Click += helpmainmenuOption_Click;
	// 
	// mainAbout
	// 
	mainAbout.Name = "mainAbout";
	mainAbout.Size = new System.Drawing.Size(122, 22);
	resources.ApplyResources(mainAbout, "mainAbout");
	mainAbout.Click += mainAbout_Click;
	// 
	// mainCheckUpdates
	// 
	mainCheckUpdates.Name = "mainCheckUpdates";
	mainCheckUpdates.Size = new System.Drawing.Size(122, 22);
	mainCheckUpdates.Text = Strings.Menu_CheckUpdates;
	mainCheckUpdates.Click += mainCheckUpdates_Click;
	// 
	// imageList1
	// 
	imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
	imageList1.TransparentColor = System.Drawing.Color.Transparent;
	imageList1.Images.SetKeyName(0, "home");
	imageList1.Images.SetKeyName(1, "folder");
	imageList1.Images.SetKeyName(2, "dbdoc");
	imageList1.Images.SetKeyName(3, "unfolder");
	imageList1.Images.SetKeyName(4, "doc");
	imageList1.Images.SetKeyName(5, "xls");
	imageList1.Images.SetKeyName(6, "rtf");
	imageList1.Images.SetKeyName(7, "outlook");
	imageList1.Images.SetKeyName(8, "ppt");
	imageList1.Images.SetKeyName(9, "txt");
	imageList1.Images.SetKeyName(10, "wmx");
	imageList1.Images.SetKeyName(11, "swf");
	imageList1.Images.SetKeyName(12, "flv");
	imageList1.Images.SetKeyName(13, "mov");
	imageList1.Images.SetKeyName(14, "mp3");
	imageList1.Images.SetKeyName(15, "new");
	imageList1.Images.SetKeyName(16, "zip");
	imageList1.Images.SetKeyName(17, "xml");
	imageList1.Images.SetKeyName(18, "exe");
	imageList1.Images.SetKeyName(19, "html");
	imageList1.Images.SetKeyName(20, "unknown");
	imageList1.Images.SetKeyName(21, "image");
	imageList1.Images.SetKeyName(22, "mdb");
	imageList1.Images.SetKeyName(23, "bat");
	imageList1.Images.SetKeyName(24, "js");
	imageList1.Images.SetKeyName(25, "css");
	imageList1.Images.SetKeyName(26, "real");
	imageList1.Images.SetKeyName(27, "pdf");
	imageList1.Images.SetKeyName(28, "rar");
	imageList1.Images.SetKeyName(29, "");
	// 
	// openFileDialog1
	// 
	openFileDialog1.FileName = "openFileDialog1";
	openFileDialog1.Multiselect = true;
	openFileDialog1.SupportMultiDottedExtensions = true;
	// 
	// contextMenuStrip2
	// 
	contextMenuStrip2.Items.AddRange(new ToolStripItem[] { menuImport, subImportMyFavorite, menuImportFiles, toolStripSeparator5, toolStripMenuItemSearch, toolStripMenuPaste, toolStripSeparator2, menuCurrentSort, menuUpdateFolder, menuCreateNewFolder, toolStripSeparator3, menuDeleteFolder, toolStripSeparator1 });
	contextMenuStrip2.Name = "contextMenuStrip2";
	contextMenuStrip2.Size = new System.Drawing.Size(243, 248);
	// 
	// menuImport
	// 
	menuImport.Name = "menuImport";
	menuImport.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(menuImport, "menuImport");
	menuImport.Click += menuImport_Click;
	// 
	// subImportMyFavorite
	// 
	subImportMyFavorite.Name = "subImportMyFavorite";
	subImportMyFavorite.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(subImportMyFavorite, "subImportMyFavorite");
	subImportMyFavorite.Click += subImportMyFavorite_Click;
	// 
	// menuImportFiles
	// 
	menuImportFiles.Name = "menuImportFiles";
	menuImportFiles.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(menuImportFiles, "menuImportFiles");
	menuImportFiles.Click += menuImportFiles_Click;
	// 
	// toolStripSeparator5
	// 
	toolStripSeparator5.Name = "toolStripSeparator5";
	toolStripSeparator5.Size = new System.Drawing.Size(239, 6);
	// 
	// toolStripMenuPaste
	// 
	toolStripMenuPaste.Name = "toolStripMenuPaste";
	toolStripMenuPaste.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(toolStripMenuPaste, "toolStripMenuPaste");
	toolStripMenuPaste.Click += toolStripMenuPaste_Click;
	// 
	// toolStripSeparator2
	// 
	toolStripSeparator2.Name = "toolStripSeparator2";
	toolStripSeparator2.Size = new System.Drawing.Size(239, 6);
	// 
	// menuCurrentSort
	// 
	menuCurrentSort.DropDownItems.AddRange(new ToolStripItem[] { toolStripMenuFileName, menuSortByType, menuSortBySize, menuSortByDate });
	menuCurrentSort.Name = "menuCurrentSort";
	menuCurrentSort.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(menuCurrentSort, "menuCurrentSort");
	// 
	// toolStripMenuFileName
	// 
	toolStripMenuFileName.Name = "toolStripMenuFileName";
	toolStripMenuFileName.Size = new System.Drawing.Size(158, 22);
	resources.ApplyResources(toolStripMenuFileName, "toolStripMenuFileName");
	toolStripMenuFileName.Click += toolStripMenuFileName_Click;
	// 
	// menuSortByType
	// 
	menuSortByType.Name = "menuSortByType";
	menuSortByType.Size = new System.Drawing.Size(158, 22);
	resources.ApplyResources(menuSortByType, "menuSortByType");
	menuSortByType.Click += menuSortByType_Click;
	// 
	// menuSortBySize
	// 
	menuSortBySize.Name = "menuSortBySize";
	menuSortBySize.Size = new System.Drawing.Size(158, 22);
	resources.ApplyResources(menuSortBySize, "menuSortBySize");
	menuSortBySize.Click += menuSortBySize_Click;
	// 
	// menuSortByDate
	// 
	menuSortByDate.Name = "menuSortByDate";
	menuSortByDate.Size = new System.Drawing.Size(158, 22);
	resources.ApplyResources(menuSortByDate, "menuSortByDate");
	menuSortByDate.Click += menuSortByDate_Click;
	// 
	// menuUpdateFolder
	// 
	menuUpdateFolder.Name = "menuUpdateFolder";
	menuUpdateFolder.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(menuUpdateFolder, "menuUpdateFolder");
	menuUpdateFolder.Click += menuUpdateFolder_Click;
	// 
	// menuCreateNewFolder
	// 
	menuCreateNewFolder.Name = "menuCreateNewFolder";
	menuCreateNewFolder.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(menuCreateNewFolder, "menuCreateNewFolder");
	menuCreateNewFolder.Click += menuCreateNewFolder_Click;
	// 
	// toolStripSeparator3
	// 
	toolStripSeparator3.Name = "toolStripSeparator3";
	toolStripSeparator3.Size = new System.Drawing.Size(239, 6);
	// 
	// menuDeleteFolder
	// 
	menuDeleteFolder.Name = "menuDeleteFolder";
	menuDeleteFolder.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(menuDeleteFolder, "menuDeleteFolder");
	menuDeleteFolder.Click += menuDeleteFolder_Click;
	// 
	// toolStripSeparator1
	// 
	toolStripSeparator1.Name = "toolStripSeparator1";
	toolStripSeparator1.Size = new System.Drawing.Size(239, 6);
	// 
	// contextMenuStrip3
	// 
	contextMenuStrip3.Items.AddRange(new ToolStripItem[] { toolMenuItemCopy, toolStripAddNewsPage, toolStripSeparator7, toolStripModifyFile, toolStripSeparator4, toolStripMenuItemDefaultOpenway, toolStripCopyMenuItem, toolStripSeparator6, menuRemoveFromDb, menuDeleteCurrentFile });
	contextMenuStrip3.Name = "contextMenuStrip3";
	contextMenuStrip3.Size = new System.Drawing.Size(243, 176);
	// 
	// toolMenuItemCopy
	// 
	toolMenuItemCopy.Name = "toolMenuItemCopy";
	toolMenuItemCopy.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(toolMenuItemCopy, "toolMenuItemCopy");
	toolMenuItemCopy.Click += toolMenuItemCopy_Click;
	// 
	// toolStripAddNewsPage
	// 
	toolStripAddNewsPage.Name = "toolStripAddNewsPage";
	toolStripAddNewsPage.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(toolStripAddNewsPage, "toolStripAddNewsPage");
	toolStripAddNewsPage.Click += toolStripAddNewsPage_Click;
	// 
	// toolStripSeparator7
	// 
	toolStripSeparator7.Name = "toolStripSeparator7";
	toolStripSeparator7.Size = new System.Drawing.Size(239, 6);
	// 
	// toolStripModifyFile
	// 
	toolStripModifyFile.Name = "toolStripModifyFile";
	toolStripModifyFile.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(toolStripModifyFile, "toolStripModifyFile");
	toolStripModifyFile.Click += toolStripModifyFile_Click;
	// 
	// toolStripSeparator4
	// 
	toolStripSeparator4.Name = "toolStripSeparator4";
	toolStripSeparator4.Size = new System.Drawing.Size(239, 6);
	// 
	// toolStripMenuItemDefaultOpenway
	// 
	toolStripMenuItemDefaultOpenway.Name = "toolStripMenuItemDefaultOpenway";
	toolStripMenuItemDefaultOpenway.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(toolStripMenuItemDefaultOpenway, "toolStripMenuItemDefaultOpenway");
	toolStripMenuItemDefaultOpenway.Click += toolStripMenuItemDefaultOpenway_Click;
	// 
	// toolStripCopyMenuItem
	// 
	toolStripCopyMenuItem.Name = "toolStripCopyMenuItem";
	toolStripCopyMenuItem.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(toolStripCopyMenuItem, "toolStripCopyMenuItem");
	toolStripCopyMenuItem.Click += toolStripCopyMenuItem_Click;
	// 
	// toolStripSeparator6
	// 
	toolStripSeparator6.Name = "toolStripSeparator6";
	toolStripSeparator6.Size = new System.Drawing.Size(239, 6);
	// 
	// menuRemoveFromDb
	// 
	menuRemoveFromDb.Name = "menuRemoveFromDb";
	menuRemoveFromDb.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(menuRemoveFromDb, "menuRemoveFromDb");
	menuRemoveFromDb.Click += menuRemoveFromDb_Click;
	// 
	// menuDeleteCurrentFile
	// 
	menuDeleteCurrentFile.Name = "menuDeleteCurrentFile";
	menuDeleteCurrentFile.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(menuDeleteCurrentFile, "menuDeleteCurrentFile");
	menuDeleteCurrentFile.Click += menuDeleteCurrentFile_Click;
	// 
	// labVersion
	// 
	labVersion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
	labVersion.AutoSize = true;
	labVersion.BackColor = System.Drawing.Color.White;
	labVersion.Location = new System.Drawing.Point(875, 6);
	labVersion.Name = "labVersion";
	labVersion.Size = new System.Drawing.Size(43, 13);
	labVersion.TabIndex = 3;
	resources.ApplyResources(labVersion, "labVersion");
	// 
	// lnkBuy
	// 
	lnkBuy.Anchor = AnchorStyles.Top | AnchorStyles.Right;
	lnkBuy.AutoSize = true;
	lnkBuy.BackColor = System.Drawing.SystemColors.ControlLightLight;
	lnkBuy.Location = new System.Drawing.Point(958, 6);
	lnkBuy.Name = "lnkBuy";
	lnkBuy.Size = new System.Drawing.Size(79, 13);
	lnkBuy.TabIndex = 4;
	lnkBuy.TabStop = true;
	resources.ApplyResources(lnkBuy, "lnkBuy");
	lnkBuy.LinkClicked += lnkBuy_LinkClicked;
	// 
	// chkSelectByRight
	// 
	chkSelectByRight.AutoSize = true;
	chkSelectByRight.BackColor = System.Drawing.SystemColors.Control;
	chkSelectByRight.Checked = true;
	chkSelectByRight.CheckState = System.Windows.Forms.CheckState.Checked;
	chkSelectByRight.Location = new System.Drawing.Point(198, 5);
	chkSelectByRight.Name = "chkSelectByRight";
	chkSelectByRight.Size = new System.Drawing.Size(158, 17);
	chkSelectByRight.TabIndex = 61;
	resources.ApplyResources(chkSelectByRight, "chkSelectByRight");
	chkSelectByRight.UseVisualStyleBackColor = false;
	// 
	// label1
	// 
	label1.AutoSize = true;
	label1.BackColor = System.Drawing.SystemColors.Control;
	label1.Location = new System.Drawing.Point(397, 6);
	label1.Name = "label1";
	label1.Size = new System.Drawing.Size(157, 13);
	label1.TabIndex = 62;
	resources.ApplyResources(label1, "label1");
	// 
	// comWaiting
	// 
	comWaiting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	comWaiting.FormattingEnabled = true;
	comWaiting.Items.AddRange(new object[] { "2", "5", "10", "15", "20", "25", "30", "35", "40", "45", "50", "55", "60" });
	comWaiting.Location = new System.Drawing.Point(554, 2);
	comWaiting.Name = "comWaiting";
	comWaiting.Size = new System.Drawing.Size(49, 21);
	comWaiting.TabIndex = 63;
	// 
	// webBrowser2
	// 
	webBrowser2.Dock = System.Windows.Forms.DockStyle.Bottom;
	webBrowser2.Location = new System.Drawing.Point(0, 648);
	webBrowser2.MinimumSize = new System.Drawing.Size(20, 20);
	webBrowser2.Name = "webBrowser2";
	webBrowser2.Size = new System.Drawing.Size(1064, 92);
	webBrowser2.TabIndex = 64;
	webBrowser2.DefaultBackgroundColor = System.Drawing.Color.White;
	webBrowser2.ZoomFactor = 1d;
	// 
	// splitContainer1
	// 
	splitContainer1.AllowDrop = true;
	splitContainer1.Dock = DockStyle.Fill;
	splitContainer1.Location = new System.Drawing.Point(0, 0);
	splitContainer1.Name = "splitContainer1";
	// 
	// splitContainer1.Panel1
	// 
	splitContainer1.Panel1.Controls.Add(treeView1);
	// 
	// splitContainer1.Panel2
	// 
	splitContainer1.Panel2.BackColor = SystemColors.Control;
	splitContainer1.Panel2.Controls.Add(textBox1);
	splitContainer1.Panel2.Controls.Add(panSummaryHeader);
	splitContainer1.Size = new System.Drawing.Size(899, 529);
	splitContainer1.SplitterDistance = 235;
	splitContainer1.TabIndex = 2;
	// 
	// treeView1
	// 
	treeView1.AllowDrop = true;
	treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
	treeView1.HotTracking = true;
	treeView1.ImageIndex = 0;
	treeView1.ImageList = imageList1;
	treeView1.ItemHeight = 18;
	treeView1.Location = new System.Drawing.Point(0, 0);
	treeView1.Name = "treeView1";
	treeView1.SelectedImageIndex = 0;
	treeView1.ShowNodeToolTips = true;
	treeView1.Size = new System.Drawing.Size(235, 529);
	treeView1.TabIndex = 0;
	treeView1.ItemDrag += treeView1_ItemDrag;
	treeView1.AfterSelect += treeView1_AfterSelect;
	treeView1.NodeMouseClick += treeView1_NodeMouseClick;
	treeView1.DragDrop += treeView1_DragDrop;
	treeView1.DragEnter += treeView1_DragEnter;
	treeView1.DragOver += treeView1_DragOver;
	treeView1.KeyDown += treeView1_KeyDown;
	treeView1.MouseMove += treeView1_MouseMove;
	// 
	// panSummaryHeader
	// 
	panSummaryHeader.Dock = DockStyle.Top;
	panSummaryHeader.Height = DescHeaderHeight;
	panSummaryHeader.BackColor = SystemColors.Info;
	panSummaryHeader.BorderStyle = BorderStyle.FixedSingle;
	panSummaryHeader.Padding = new Padding(6, 4, 6, 4);
	panSummaryHeader.Controls.Add(txtFileDesc);
	panSummaryHeader.Name = "panSummaryHeader";
	//
	// txtFileDesc
	//
	txtFileDesc.Dock = DockStyle.Fill;
	txtFileDesc.BorderStyle = BorderStyle.None;
	txtFileDesc.BackColor = SystemColors.Info;
	txtFileDesc.ForeColor = SystemColors.InfoText;
	txtFileDesc.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
	txtFileDesc.Multiline = true;
	txtFileDesc.WordWrap = true;
	txtFileDesc.ScrollBars = ScrollBars.Vertical;
	txtFileDesc.Name = "txtFileDesc";
	txtFileDesc.Text = "";
	txtFileDesc.Leave += txtFileDesc_Leave;
	//
	// textBox1
	//
	textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
	textBox1.Location = new System.Drawing.Point(0, 0);
	textBox1.Multiline = true;
	textBox1.Name = "textBox1";
	textBox1.Size = new System.Drawing.Size(660, 529);
	textBox1.TabIndex = 0;
	// 
	// webBrowser1
	// 
	webBrowser1.Dock = System.Windows.Forms.DockStyle.Top;
	webBrowser1.Location = new System.Drawing.Point(0, 24);
	webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
	webBrowser1.Name = "webBrowser1";
	webBrowser1.Size = new System.Drawing.Size(1064, 92);
	webBrowser1.TabIndex = 0;
	webBrowser1.DefaultBackgroundColor = System.Drawing.Color.White;
	webBrowser1.ZoomFactor = 1d;
	// 
	// panel1
	// 
	panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
	panel1.Controls.Add(splitContainer1);
	panel1.Controls.Add(panSummaryProgress);
	panel1.Location = new System.Drawing.Point(0, 117);
	panel1.Name = "panel1";
	panel1.Size = new System.Drawing.Size(899, 529);
	panel1.TabIndex = 65;
	//
	// panSummaryProgress
	//
	panSummaryProgress.Dock = DockStyle.Bottom;
	panSummaryProgress.Height = 32;
	panSummaryProgress.BackColor = System.Drawing.Color.FromArgb(232, 243, 255);
	panSummaryProgress.BorderStyle = BorderStyle.FixedSingle;
	panSummaryProgress.Visible = false;
	panSummaryProgress.Name = "panSummaryProgress";
	panSummaryProgress.Controls.Add(lblSummaryProgressText);
	panSummaryProgress.Controls.Add(lblSummaryFailedCount);
	panSummaryProgress.Controls.Add(btnSummaryRetry);
	// 
	// btnSummaryRetry
	//
	btnSummaryRetry.Dock = System.Windows.Forms.DockStyle.Right;
	btnSummaryRetry.Width = 72;
	btnSummaryRetry.FlatStyle = FlatStyle.System;
	btnSummaryRetry.UseVisualStyleBackColor = true;
	btnSummaryRetry.Visible = false;
	btnSummaryRetry.Name = "btnSummaryRetry";
	btnSummaryRetry.Click += btnSummaryRetry_Click;
	//
	// lblSummaryFailedCount
	//
	lblSummaryFailedCount.Dock = System.Windows.Forms.DockStyle.Right;
	lblSummaryFailedCount.Width = 80;
	lblSummaryFailedCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	lblSummaryFailedCount.Padding = new Padding(0, 0, 6, 0);
	lblSummaryFailedCount.ForeColor = Color.Firebrick;
	lblSummaryFailedCount.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
	lblSummaryFailedCount.Visible = false;
	lblSummaryFailedCount.Name = "lblSummaryFailedCount";
	lblSummaryFailedCount.Text = "";
	//
	// lblSummaryProgressText
	//
	lblSummaryProgressText.Dock = System.Windows.Forms.DockStyle.Fill;
	lblSummaryProgressText.Padding = new Padding(10, 0, 8, 0);
	lblSummaryProgressText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	lblSummaryProgressText.AutoEllipsis = true;
	lblSummaryProgressText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
	lblSummaryProgressText.ForeColor = SystemColors.HotTrack;
	lblSummaryProgressText.Name = "lblSummaryProgressText";
	lblSummaryProgressText.Text = "";
	// 
	// webBrowser3
	// 
	webBrowser3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
	webBrowser3.Location = new System.Drawing.Point(902, 118);
	webBrowser3.MinimumSize = new System.Drawing.Size(20, 20);
	webBrowser3.Name = "webBrowser3";
	webBrowser3.Size = new System.Drawing.Size(162, 528);
	webBrowser3.TabIndex = 66;
	webBrowser3.DefaultBackgroundColor = System.Drawing.Color.White;
	webBrowser3.ZoomFactor = 1d;
	// 
	// chkKeySelection
	// 
	chkKeySelection.AutoSize = true;
	chkKeySelection.BackColor = SystemColors.Control;
	chkKeySelection.Location = new System.Drawing.Point(657, 4);
	chkKeySelection.Name = "chkKeySelection";
	chkKeySelection.Size = new System.Drawing.Size(149, 17);
	chkKeySelection.TabIndex = 67;
	resources.ApplyResources(chkKeySelection, "chkKeySelection");
	chkKeySelection.UseVisualStyleBackColor = false;
	chkKeySelection.CheckedChanged += chkKeySelection_CheckedChanged;
	// 
	// toolStripMenuItemSearch
	// 
	toolStripMenuItemSearch.Name = "toolStripMenuItemSearch";
	toolStripMenuItemSearch.Size = new System.Drawing.Size(242, 22);
	resources.ApplyResources(toolStripMenuItemSearch, "toolStripMenuItemSearch");
	toolStripMenuItemSearch.Click += toolStripMenuItemSearch_Click;
	// 
	// FormDocExplorer
	// 
	AllowDrop = true;
	AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	AutoScaleMode = AutoScaleMode.Font;
	BackColor = System.Drawing.Color.CornflowerBlue;
	ClientSize = new System.Drawing.Size(1064, 762);
	Controls.Add(chkKeySelection);
	Controls.Add(webBrowser3);
	Controls.Add(panel1);
	Controls.Add(webBrowser1);
	Controls.Add(webBrowser2);
	Controls.Add(comWaiting);
	Controls.Add(label1);
	Controls.Add(chkSelectByRight);
	Controls.Add(labVersion);
	Controls.Add(lnkBuy);
	Controls.Add(statusStrip1);
	Controls.Add(menuStrip1);
	Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
	MainMenuStrip = menuStrip1;
	MinimumSize = new System.Drawing.Size(975, 650);
	Name = "FormDocExplorer";
	StartPosition = FormStartPosition.CenterScreen;
	resources.ApplyResources(this, "$this");
	Load += FormDataDoc_Load;
	Shown += FormDocExplorer_Shown;
	Resize += FormDocExplorer_Resize;
	contextMenuStrip1.ResumeLayout(false);
	statusStrip1.ResumeLayout(false);
	statusStrip1.PerformLayout();
	menuStrip1.ResumeLayout(false);
	menuStrip1.PerformLayout();
	contextMenuStrip2.ResumeLayout(false);
	contextMenuStrip3.ResumeLayout(false);
	splitContainer1.Panel1.ResumeLayout(false);
	splitContainer1.Panel2.ResumeLayout(false);
	splitContainer1.Panel2.PerformLayout();
	((ISupportInitialize)splitContainer1).EndInit();
	splitContainer1.ResumeLayout(false);
	panel1.ResumeLayout(false);
	ResumeLayout(false);
	PerformLayout();
}

	#endregion
}
