namespace AlteTor.Client.Office {
    using System;
    using AddinExpress.MSO;
    
    
    public partial class AddinModule : AddinExpress.MSO.ADXAddinModule {
        private AddinExpress.MSO.ADXRibbonTab ribbonXL;
        
        private AddinExpress.MSO.ADXRibbonGroup groupPivot;
        
        private AddinExpress.MSO.ADXRibbonButton btnSendToWord;
        
        private AddinExpress.MSO.ADXRibbonTab tabChartToolsFormat;
        
        private AddinExpress.MSO.ADXRibbonGroup grpctfScholar;
        
        private AddinExpress.MSO.ADXRibbonButton btnctfSimplify;
        
        private AddinExpress.MSO.ADXRibbonButton btnctfApplyPalette;
        
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        
        private AddinExpress.MSO.ADXRibbonButton btnRefreshPivots;
        
        private AddinExpress.MSO.ADXRibbonTab ribbonWord;
        
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup2;
        
        private AddinExpress.MSO.ADXRibbonButton btnRefreshXL;
        
        private AddinExpress.MSO.ADXExcelAppEvents adxExcelEvents;
        
        private AddinExpress.MSO.ADXRibbonComboBox cbReportYear;
        
        private AddinExpress.MSO.ADXRibbonItem adxRibbonItem1;
        
        private AddinExpress.MSO.ADXRibbonItem adxRibbonItem2;
        
        private AddinExpress.MSO.ADXRibbonItem adxRibbonItem3;
        
        private AddinExpress.MSO.ADXRibbonItem adxRibbonItem4;
        
        private AddinExpress.MSO.ADXRibbonItem adxRibbonItem5;
        
        private AddinExpress.MSO.ADXRibbonItem adxRibbonItem6;
        
        private AddinExpress.MSO.ADXRibbonMenu mnuDocProps;
        
        private AddinExpress.MSO.ADXRibbonButton btnConnectionManager;
        
        private AddinExpress.MSO.ADXRibbonGroup adxgrpWordProps;
        
        private AddinExpress.MSO.ADXRibbonButton btnWordProperties;
        
        private AddinExpress.MSO.ADXContextMenu adxExcelPivotTableCxt;
        
        private AddinExpress.MSO.ADXCommandBarButton adxDPTRefreshx;
        
        private AddinExpress.MSO.ADXCommandBarButton adxDPTEditConnectionx;
        
        private AddinExpress.MSO.ADXRibbonButton btnNewConnection;
        
        private AddinExpress.MSO.ADXContextMenu adxDPTControl;
        
        private AddinExpress.MSO.ADXCommandBarButton adxDPTRefreshDropdown;
        private AddinExpress.MSO.ADXCommandBarButton adxListDPTEditConnectionx;
        private AddinExpress.MSO.ADXCommandBarButton adxListColumnNameMappingsx;
        private AddinExpress.MSO.ADXCommandBarButton adxLOSendHeadersx;
        private AddinExpress.MSO.ADXCommandBarButton adxLOSendDatax;
        
        private AddinExpress.MSO.ADXCommandBarButton adxPivotToXmlx;
        
        private AddinExpress.MSO.ADXRibbonContextMenu adxWordLinkRibbonContext;
        
        private AddinExpress.MSO.ADXRibbonButton adxDPTWordLinkProps;
        
        private AddinExpress.MSO.ADXCommandBarButton adxPivotSimplifyz;
        
        private AddinExpress.MSO.ADXCommandBarPopup adxPivDPTLayout;
        
        private AddinExpress.MSO.ADXCommandBarButton adxPivotFlattenx;
        
        private AddinExpress.MSO.ADXRibbonButton adxWordUpdateLinks;
        
        private AddinExpress.MSO.ADXRibbonContextMenu adxWordTableRibbonContext;
        
        private AddinExpress.MSO.ADXRibbonButton adxWordFixTableColumns;
        
        private AddinExpress.MSO.ADXRibbonGroup adxgrpWordFields;
        
        private AddinExpress.MSO.ADXRibbonComboBox adxWordFieldShading;
        
        private AddinExpress.MSO.ADXRibbonItem adsFieldShadeNever;
        
        private AddinExpress.MSO.ADXRibbonItem adsFieldShadeAlways;
        
        private AddinExpress.MSO.ADXRibbonItem adxFieldShadeSelected;
        
        private AddinExpress.MSO.ADXWordAppEvents adxWordEvents;
        
        private AddinExpress.MSO.ADXRibbonButton adxFieldCodesToggle;
        
        private AddinExpress.MSO.ADXRibbonButton btnSendAsBookmark;
        
        private AddinExpress.MSO.ADXRibbonButton btnDynamise;
        
        private AddinExpress.MSO.ADXRibbonButton btnDPTUpdateLink;
        
        private AddinExpress.MSO.ADXRibbonMenu adxWordTablePanel;
        
        private AddinExpress.MSO.ADXRibbonButton adxWordPanelTopM;
        
        private AddinExpress.MSO.ADXRibbonButton adxWordPanelTopP;
        
        private AddinExpress.MSO.ADXRibbonButton adxWordPanelBottomM;
        
        private AddinExpress.MSO.ADXRibbonButton adxWordPanelBottomP;
        
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
        
        private AddinExpress.MSO.ADXRibbonButton adxWordPanelNone;
        
        private AddinExpress.MSO.ADXRibbonContextMenu adxExcelChartCxt;
        
        private AddinExpress.MSO.ADXRibbonButton adxChartTransparent;
        
        private AddinExpress.MSO.ADXRibbonButton adxDPTSimplify;
        
        private AddinExpress.MSO.ADXCommandBarButton adxPivotCellStylesx;
        
        private System.Windows.Forms.ImageList dptImageList;
        
        private AddinExpress.MSO.ADXRibbonContextMenu adxExcelListRibbonCxt;
        
        private AddinExpress.MSO.ADXRibbonButton adxListDPTRefresh;
        
        private AddinExpress.MSO.ADXRibbonButton adxListDPTEditConnection;
        
        private AddinExpress.MSO.ADXRibbonButton adxListColumnNameMappings;
        
        private AddinExpress.MSO.ADXRibbonButton adxListFormatToPublish;
        
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonMenu1;
        
        private AddinExpress.MSO.ADXRibbonButton adxLOSendHeaders;
        
        private AddinExpress.MSO.ADXRibbonButton adxLOSendData;
        
        private AddinExpress.MSO.ADXRibbonContextMenu adxExcelPivotRibbonCxt;
        
        private AddinExpress.MSO.ADXRibbonButton adxDPTRefresh;
        
        private AddinExpress.MSO.ADXRibbonButton adxDPTEditConnection;
        
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonMenu2;
        
        private AddinExpress.MSO.ADXRibbonButton adxPivotSimplify;
        
        private AddinExpress.MSO.ADXRibbonButton adxPivotFlatten;
        
        private AddinExpress.MSO.ADXRibbonButton adxPivotCellStyles;
        
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator2;
        
        private AddinExpress.MSO.ADXRibbonButton adxPivotToXml;
        
        private AddinExpress.MSO.ADXRibbonButton adxPivotSendtoWord;
        
        private AddinExpress.MSO.ADXRibbonButton btnMap;
        
        private AddinExpress.MSO.ADXCommandBarButton adxListFormatToPublishx;
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.ribbonXL = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.groupPivot = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnSendToWord = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.dptImageList = new System.Windows.Forms.ImageList(this.components);
            this.btnSendAsBookmark = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.cbReportYear = new AddinExpress.MSO.ADXRibbonComboBox(this.components);
            this.btnMap = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonItem1 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxRibbonItem2 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxRibbonItem3 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxRibbonItem4 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxRibbonItem5 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxRibbonItem6 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnRefreshPivots = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnNewConnection = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnConnectionManager = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.tabChartToolsFormat = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.grpctfScholar = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnctfSimplify = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnctfApplyPalette = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnDynamise = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ribbonWord = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxWordUpdateLinks = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnRefreshXL = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxgrpWordProps = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.btnWordProperties = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.mnuDocProps = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxgrpWordFields = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxWordFieldShading = new AddinExpress.MSO.ADXRibbonComboBox(this.components);
            this.adsFieldShadeNever = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adsFieldShadeAlways = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxFieldShadeSelected = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxFieldCodesToggle = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxExcelEvents = new AddinExpress.MSO.ADXExcelAppEvents(this.components);
            this.adxExcelPivotTableCxt = new AddinExpress.MSO.ADXContextMenu(this.components);
            this.adxDPTRefreshx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxDPTEditConnectionx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxPivDPTLayout = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxPivotToXmlx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxPivotSimplifyz = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxPivotFlattenx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxPivotCellStylesx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxDPTControl = new AddinExpress.MSO.ADXContextMenu(this.components);
            this.adxDPTRefreshDropdown = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxListDPTEditConnectionx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxListColumnNameMappingsx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxLOSendHeadersx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxLOSendDatax = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxListFormatToPublishx = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxWordLinkRibbonContext = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxDPTWordLinkProps = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.btnDPTUpdateLink = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxWordTableRibbonContext = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxWordFixTableColumns = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxWordTablePanel = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxWordPanelTopM = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxWordPanelTopP = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxWordPanelBottomM = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxWordPanelBottomP = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonMenuSeparator1 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.adxWordPanelNone = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxWordEvents = new AddinExpress.MSO.ADXWordAppEvents(this.components);
            this.adxExcelChartCxt = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxChartTransparent = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxDPTSimplify = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxExcelListRibbonCxt = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxListDPTRefresh = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxListDPTEditConnection = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxListColumnNameMappings = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxListFormatToPublish = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonMenu1 = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxLOSendHeaders = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxLOSendData = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxExcelPivotRibbonCxt = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxDPTRefresh = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxDPTEditConnection = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxPivotSendtoWord = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonMenu2 = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxPivotSimplify = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxPivotFlatten = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxPivotCellStyles = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonMenuSeparator2 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.adxPivotToXml = new AddinExpress.MSO.ADXRibbonButton(this.components);
            // 
            // ribbonXL
            // 
            this.ribbonXL.Caption = "Scholar";
            this.ribbonXL.Controls.Add(this.groupPivot);
            this.ribbonXL.Controls.Add(this.adxRibbonGroup1);
            this.ribbonXL.Id = "adxRibbonTab_648a563fc70b42d6bbe81c18e903c0c6";
            this.ribbonXL.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // groupPivot
            // 
            this.groupPivot.Caption = "Publishing";
            this.groupPivot.Controls.Add(this.btnSendToWord);
            this.groupPivot.Controls.Add(this.btnSendAsBookmark);
            this.groupPivot.Controls.Add(this.cbReportYear);
            this.groupPivot.Controls.Add(this.btnMap);
            this.groupPivot.Id = "adxRibbonGroup_0b78e8873a8a4809941abc2c5a58b584";
            this.groupPivot.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.groupPivot.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnSendToWord
            // 
            this.btnSendToWord.Caption = "Send to Word";
            this.btnSendToWord.Id = "adxRibbonButton_c4a8aa2bf06244939913e1147cee6d7d";
            this.btnSendToWord.Image = 26;
            this.btnSendToWord.ImageList = this.dptImageList;
            this.btnSendToWord.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnSendToWord.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnSendToWord.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnSendToWord.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnSendToWord_OnClick);
            // 
            // dptImageList
            // 
            this.dptImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("dptImageList.ImageStream")));
            this.dptImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.dptImageList.Images.SetKeyName(0, "bookmark24.png");
            this.dptImageList.Images.SetKeyName(1, "document_property24.png");
            this.dptImageList.Images.SetKeyName(2, "sequence24.png");
            this.dptImageList.Images.SetKeyName(3, "links32.png");
            this.dptImageList.Images.SetKeyName(4, "links48.png");
            this.dptImageList.Images.SetKeyName(5, "button_plus_blue48.png");
            this.dptImageList.Images.SetKeyName(6, "link24.png");
            this.dptImageList.Images.SetKeyName(7, "link48.png");
            this.dptImageList.Images.SetKeyName(8, "toolbox_filled25.png");
            this.dptImageList.Images.SetKeyName(9, "toolbox_filled50.png");
            this.dptImageList.Images.SetKeyName(10, "updates26.png");
            this.dptImageList.Images.SetKeyName(11, "updates48.png");
            this.dptImageList.Images.SetKeyName(12, "updates128.png");
            this.dptImageList.Images.SetKeyName(13, "refresh128.png");
            this.dptImageList.Images.SetKeyName(14, "editconnection26.png");
            this.dptImageList.Images.SetKeyName(15, "editconnection64.png");
            this.dptImageList.Images.SetKeyName(16, "editconnection128.png");
            this.dptImageList.Images.SetKeyName(17, "newconnection26.png");
            this.dptImageList.Images.SetKeyName(18, "newconnection64.png");
            this.dptImageList.Images.SetKeyName(19, "newconnection128.png");
            this.dptImageList.Images.SetKeyName(20, "refreshconnection26.png");
            this.dptImageList.Images.SetKeyName(21, "refreshconnection64.png");
            this.dptImageList.Images.SetKeyName(22, "refreshconnection128.png");
            this.dptImageList.Images.SetKeyName(23, "table41.png");
            this.dptImageList.Images.SetKeyName(24, "tables1.png");
            this.dptImageList.Images.SetKeyName(25, "pivot24.png");
            this.dptImageList.Images.SetKeyName(26, "link 2 24.png");
            this.dptImageList.Images.SetKeyName(27, "link24.png");
            this.dptImageList.Images.SetKeyName(28, "link48.png");
            this.dptImageList.Images.SetKeyName(29, "tick24.png");
            this.dptImageList.Images.SetKeyName(30, "flatten24.png");
            this.dptImageList.Images.SetKeyName(31, "eraser26.png");
            this.dptImageList.Images.SetKeyName(32, "glasses128.png");
            this.dptImageList.Images.SetKeyName(33, "glass24.png");
            this.dptImageList.Images.SetKeyName(34, "glasses64.png");
            // 
            // btnSendAsBookmark
            // 
            this.btnSendAsBookmark.Caption = "Send Bookmark";
            this.btnSendAsBookmark.Id = "adxRibbonButton_5872a380407240668b5e7dcd62b99585";
            this.btnSendAsBookmark.Image = 0;
            this.btnSendAsBookmark.ImageList = this.dptImageList;
            this.btnSendAsBookmark.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnSendAsBookmark.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnSendAsBookmark.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnSendAsBookmark.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnSendAsBookmark_OnClick);
            // 
            // cbReportYear
            // 
            this.cbReportYear.Caption = "Report Year";
            this.cbReportYear.Id = "adxRibbonComboBox_0cc53f7b159d424185796e909597ffb2";
            this.cbReportYear.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cbReportYear.Items.Add(this.adxRibbonItem1);
            this.cbReportYear.Items.Add(this.adxRibbonItem2);
            this.cbReportYear.Items.Add(this.adxRibbonItem3);
            this.cbReportYear.Items.Add(this.adxRibbonItem4);
            this.cbReportYear.Items.Add(this.adxRibbonItem5);
            this.cbReportYear.Items.Add(this.adxRibbonItem6);
            this.cbReportYear.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.cbReportYear.OnChange += new AddinExpress.MSO.ADXRibbonOnActionChange_EventHandler(this.cbReportYear_OnChange);
            // 
            // btnMap
            // 
            this.btnMap.Caption = "Map";
            this.btnMap.Id = "adxRibbonButton_f309291d857c482ba28ac51ac9ce1b82";
            this.btnMap.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnMap.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnMap_OnClick);
            // 
            // adxRibbonItem1
            // 
            this.adxRibbonItem1.Caption = "2014";
            this.adxRibbonItem1.Id = "adxRibbonItem_0d003ca002764745b22e82417500d8cc";
            this.adxRibbonItem1.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxRibbonItem2
            // 
            this.adxRibbonItem2.Caption = "2013";
            this.adxRibbonItem2.Id = "adxRibbonItem_fb76ca390a14466996f9c1c9bbd1425b";
            this.adxRibbonItem2.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxRibbonItem3
            // 
            this.adxRibbonItem3.Caption = "2012";
            this.adxRibbonItem3.Id = "adxRibbonItem_99a65667900943b8857703914d3e3b8a";
            this.adxRibbonItem3.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxRibbonItem4
            // 
            this.adxRibbonItem4.Caption = "2011";
            this.adxRibbonItem4.Id = "adxRibbonItem_d56df301277e49c7bc737d7c962ea1a9";
            this.adxRibbonItem4.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxRibbonItem5
            // 
            this.adxRibbonItem5.Caption = "2010";
            this.adxRibbonItem5.Id = "adxRibbonItem_7880a1a9985947f98a8ee9f9639d02cb";
            this.adxRibbonItem5.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxRibbonItem6
            // 
            this.adxRibbonItem6.Caption = "2009";
            this.adxRibbonItem6.Id = "adxRibbonItem_e4003d06c05547cab1cd8f7c8807ec5a";
            this.adxRibbonItem6.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxRibbonGroup1
            // 
            this.adxRibbonGroup1.Caption = "Data";
            this.adxRibbonGroup1.Controls.Add(this.btnRefreshPivots);
            this.adxRibbonGroup1.Controls.Add(this.btnNewConnection);
            this.adxRibbonGroup1.Controls.Add(this.btnConnectionManager);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_7e947b7139124feebbc80ff4bef5c7fa";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnRefreshPivots
            // 
            this.btnRefreshPivots.Caption = "Refresh Data Links";
            this.btnRefreshPivots.Id = "adxRibbonButton_ee9f0ee50a8f4944bd795b30e721da04";
            this.btnRefreshPivots.Image = 20;
            this.btnRefreshPivots.ImageList = this.dptImageList;
            this.btnRefreshPivots.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnRefreshPivots.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnRefreshPivots.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnRefreshPivots.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnRefreshPivots_OnClick);
            // 
            // btnNewConnection
            // 
            this.btnNewConnection.Caption = "New Connection";
            this.btnNewConnection.Id = "adxRibbonButton_745c3c670fe9412392bff6db83165403";
            this.btnNewConnection.Image = 17;
            this.btnNewConnection.ImageList = this.dptImageList;
            this.btnNewConnection.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnNewConnection.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnNewConnection.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnNewConnection.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnNewConnection_OnClick);
            // 
            // btnConnectionManager
            // 
            this.btnConnectionManager.Caption = "Connection Manager";
            this.btnConnectionManager.Id = "adxRibbonButton_160e2e7a86ca46c09d1ed7e7cc63e3c6";
            this.btnConnectionManager.Image = 14;
            this.btnConnectionManager.ImageList = this.dptImageList;
            this.btnConnectionManager.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnConnectionManager.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnConnectionManager.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnConnectionManager.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnConnectionManager_OnClick);
            // 
            // tabChartToolsFormat
            // 
            this.tabChartToolsFormat.Caption = "Format";
            this.tabChartToolsFormat.Context = "Excel.TabSetChartTools";
            this.tabChartToolsFormat.Controls.Add(this.grpctfScholar);
            this.tabChartToolsFormat.Id = "adxRibbonTab_88962c16988642e89f300b7eb371be75";
            this.tabChartToolsFormat.IdMso = "TabChartToolsFormat";
            this.tabChartToolsFormat.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // grpctfScholar
            // 
            this.grpctfScholar.Caption = "DPT";
            this.grpctfScholar.Controls.Add(this.btnctfSimplify);
            this.grpctfScholar.Controls.Add(this.btnctfApplyPalette);
            this.grpctfScholar.Controls.Add(this.btnDynamise);
            this.grpctfScholar.Id = "adxRibbonGroup_e3ba78bd33f942618f7d131ba43b4625";
            this.grpctfScholar.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpctfScholar.InsertAfterIdMso = "GroupSize";
            this.grpctfScholar.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // btnctfSimplify
            // 
            this.btnctfSimplify.Caption = "Simplify";
            this.btnctfSimplify.Id = "adxRibbonButton_c5a8d164350d4fff88d5464be159f845";
            this.btnctfSimplify.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnctfSimplify.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnctfSimplify.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnctfSimplify_OnClick);
            // 
            // btnctfApplyPalette
            // 
            this.btnctfApplyPalette.Caption = "Apply Palette";
            this.btnctfApplyPalette.Id = "adxRibbonButton_9d759b0249334f8894459af2aabe1ddc";
            this.btnctfApplyPalette.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnctfApplyPalette.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnctfApplyPalette.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnctfApplyPalette_OnClick);
            // 
            // btnDynamise
            // 
            this.btnDynamise.Caption = "Dynamise!";
            this.btnDynamise.Id = "adxRibbonButton_8c0915ebd54e4d7a855be6034569e307";
            this.btnDynamise.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDynamise.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.btnDynamise.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnDynamise_OnClick);
            // 
            // ribbonWord
            // 
            this.ribbonWord.Caption = "Scholar";
            this.ribbonWord.Controls.Add(this.adxRibbonGroup2);
            this.ribbonWord.Controls.Add(this.adxgrpWordProps);
            this.ribbonWord.Controls.Add(this.adxgrpWordFields);
            this.ribbonWord.Id = "adxRibbonTab_f026d5a7a5584bdfb15531f3b7941622";
            this.ribbonWord.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxRibbonGroup2
            // 
            this.adxRibbonGroup2.Caption = "Links";
            this.adxRibbonGroup2.Controls.Add(this.adxWordUpdateLinks);
            this.adxRibbonGroup2.Controls.Add(this.btnRefreshXL);
            this.adxRibbonGroup2.Id = "adxRibbonGroup_77660d685c1c4fe3ab0341b9bdb2b649";
            this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup2.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxWordUpdateLinks
            // 
            this.adxWordUpdateLinks.Caption = "Update Fields";
            this.adxWordUpdateLinks.Id = "adxRibbonButton_4477509a1ab24fc485bd0b99d10331bb";
            this.adxWordUpdateLinks.Image = 12;
            this.adxWordUpdateLinks.ImageList = this.dptImageList;
            this.adxWordUpdateLinks.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordUpdateLinks.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxWordUpdateLinks.ScreenTip = "Update all fields in the document, applying \"smart\" updates to DPT links";
            this.adxWordUpdateLinks.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxWordUpdateLinks.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxWordUpdateLinks_OnClick);
            // 
            // btnRefreshXL
            // 
            this.btnRefreshXL.Caption = "Manage Links";
            this.btnRefreshXL.Id = "adxRibbonButton_f211d12474fa4113b8159044d6669bf5";
            this.btnRefreshXL.Image = 26;
            this.btnRefreshXL.ImageList = this.dptImageList;
            this.btnRefreshXL.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnRefreshXL.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.btnRefreshXL.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.btnRefreshXL.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnRefreshXL_OnClick);
            // 
            // adxgrpWordProps
            // 
            this.adxgrpWordProps.Caption = "Custom Properties";
            this.adxgrpWordProps.Controls.Add(this.btnWordProperties);
            this.adxgrpWordProps.Controls.Add(this.mnuDocProps);
            this.adxgrpWordProps.Id = "adxRibbonGroup_752acc74efbb4957857c5617a8651b6b";
            this.adxgrpWordProps.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxgrpWordProps.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // btnWordProperties
            // 
            this.btnWordProperties.Caption = "Edit";
            this.btnWordProperties.Id = "adxRibbonButton_94da4fcfa85147d7bb7e0ca3466c9acd";
            this.btnWordProperties.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnWordProperties.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.btnWordProperties.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnWordProperties_OnClick);
            // 
            // mnuDocProps
            // 
            this.mnuDocProps.Caption = "Insert...";
            this.mnuDocProps.Dynamic = true;
            this.mnuDocProps.Id = "adxRibbonMenu_466f0629c28442a088d051341568d55d";
            this.mnuDocProps.ImageList = this.dptImageList;
            this.mnuDocProps.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.mnuDocProps.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.mnuDocProps.OnCreate += new AddinExpress.MSO.ADXRibbonCreateMenu_EventHandler(this.mnuDocProps_OnCreate);
            // 
            // adxgrpWordFields
            // 
            this.adxgrpWordFields.Caption = "Fields";
            this.adxgrpWordFields.Controls.Add(this.adxWordFieldShading);
            this.adxgrpWordFields.Controls.Add(this.adxFieldCodesToggle);
            this.adxgrpWordFields.Id = "adxRibbonGroup_1df2184c037844ee976a765907e43f40";
            this.adxgrpWordFields.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxgrpWordFields.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxWordFieldShading
            // 
            this.adxWordFieldShading.Caption = "Field Shading";
            this.adxWordFieldShading.Id = "adxRibbonComboBox_2e8c529fc577404eaa42eec6469c442d";
            this.adxWordFieldShading.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordFieldShading.Items.Add(this.adsFieldShadeNever);
            this.adxWordFieldShading.Items.Add(this.adsFieldShadeAlways);
            this.adxWordFieldShading.Items.Add(this.adxFieldShadeSelected);
            this.adxWordFieldShading.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxWordFieldShading.OnChange += new AddinExpress.MSO.ADXRibbonOnActionChange_EventHandler(this.adxWordFieldShading_OnChange);
            // 
            // adsFieldShadeNever
            // 
            this.adsFieldShadeNever.Caption = "Never";
            this.adsFieldShadeNever.Id = "adxRibbonItem_34b00c9766f84ee4b4a85873cf44a3e3";
            this.adsFieldShadeNever.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adsFieldShadeAlways
            // 
            this.adsFieldShadeAlways.Caption = "Always";
            this.adsFieldShadeAlways.Id = "adxRibbonItem_61fb12a5a44447f2b421935d76f177da";
            this.adsFieldShadeAlways.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxFieldShadeSelected
            // 
            this.adxFieldShadeSelected.Caption = "When Selected";
            this.adxFieldShadeSelected.Id = "adxRibbonItem_3f3765519e724bff8ecace7f3b94cfff";
            this.adxFieldShadeSelected.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxFieldCodesToggle
            // 
            this.adxFieldCodesToggle.Caption = "Show/Hide Code";
            this.adxFieldCodesToggle.Id = "adxRibbonButton_560293f897a34ccdac052f95e4de411c";
            this.adxFieldCodesToggle.IdMso = "FieldCodesToggle";
            this.adxFieldCodesToggle.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxFieldCodesToggle.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxExcelEvents
            // 
            this.adxExcelEvents.WorkbookOpen += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxExcelEvents_WorkbookOpen);
            this.adxExcelEvents.WorkbookActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxExcelEvents_WorkbookActivate);
            this.adxExcelEvents.AfterCalculate += new System.EventHandler(this.adxExcelEvents_AfterCalculate);
            // 
            // adxExcelPivotTableCxt
            // 
            this.adxExcelPivotTableCxt.CommandBarName = "PivotTable Context Menu";
            this.adxExcelPivotTableCxt.CommandBarTag = "a509f8e4-d422-4967-b75d-aa26d70cecc9";
            this.adxExcelPivotTableCxt.Controls.Add(this.adxDPTRefreshx);
            this.adxExcelPivotTableCxt.Controls.Add(this.adxDPTEditConnectionx);
            this.adxExcelPivotTableCxt.Controls.Add(this.adxPivDPTLayout);
            this.adxExcelPivotTableCxt.SupportedApp = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.adxExcelPivotTableCxt.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.adxExcelPivotTableCxt.Temporary = true;
            this.adxExcelPivotTableCxt.UpdateCounter = 14;
            this.adxExcelPivotTableCxt.UseForRibbon = false;
            // 
            // adxDPTRefreshx
            // 
            this.adxDPTRefreshx.BeginGroup = true;
            this.adxDPTRefreshx.Caption = "DPT Refresh";
            this.adxDPTRefreshx.ControlTag = "8c7a8612-85b3-40b8-88a7-cc0914050589";
            this.adxDPTRefreshx.DescriptionText = "Use DPT Refresh Data Link to refresh pivot using current values of Range Names";
            this.adxDPTRefreshx.Image = 20;
            this.adxDPTRefreshx.ImageList = this.dptImageList;
            this.adxDPTRefreshx.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxDPTRefreshx.Temporary = true;
            this.adxDPTRefreshx.UpdateCounter = 9;
            this.adxDPTRefreshx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxDPTRefresh_Click);
            // 
            // adxDPTEditConnectionx
            // 
            this.adxDPTEditConnectionx.Caption = "DPT Edit Connection";
            this.adxDPTEditConnectionx.ControlTag = "0848ecb1-8405-4927-8e49-f1d9aaff7007";
            this.adxDPTEditConnectionx.Image = 14;
            this.adxDPTEditConnectionx.ImageList = this.dptImageList;
            this.adxDPTEditConnectionx.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxDPTEditConnectionx.Temporary = true;
            this.adxDPTEditConnectionx.UpdateCounter = 9;
            this.adxDPTEditConnectionx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxDPTEditConnection_Click);
            // 
            // adxPivDPTLayout
            // 
            this.adxPivDPTLayout.Caption = "DPT Layout";
            this.adxPivDPTLayout.Controls.Add(this.adxPivotToXmlx);
            this.adxPivDPTLayout.Controls.Add(this.adxPivotSimplifyz);
            this.adxPivDPTLayout.Controls.Add(this.adxPivotFlattenx);
            this.adxPivDPTLayout.Controls.Add(this.adxPivotCellStylesx);
            this.adxPivDPTLayout.ControlTag = "89917e9b-e2f9-4551-a365-f5b33e210c30";
            this.adxPivDPTLayout.Temporary = true;
            this.adxPivDPTLayout.UpdateCounter = 2;
            // 
            // adxPivotToXmlx
            // 
            this.adxPivotToXmlx.Caption = "DPT Pivot Layout";
            this.adxPivotToXmlx.ControlTag = "92e63665-b886-4f44-b15f-4d63ddd92d54";
            this.adxPivotToXmlx.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotToXmlx.Temporary = true;
            this.adxPivotToXmlx.UpdateCounter = 5;
            this.adxPivotToXmlx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxPivotToXml_Click);
            // 
            // adxPivotSimplifyz
            // 
            this.adxPivotSimplifyz.Caption = "Simplify";
            this.adxPivotSimplifyz.ControlTag = "7319c72f-b46d-41d6-a7ee-25196d56d121";
            this.adxPivotSimplifyz.DescriptionText = "Simplify the appearance of the pivot table for publication";
            this.adxPivotSimplifyz.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotSimplifyz.Temporary = true;
            this.adxPivotSimplifyz.UpdateCounter = 8;
            this.adxPivotSimplifyz.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxPivotSimplify_Click);
            // 
            // adxPivotFlattenx
            // 
            this.adxPivotFlattenx.Caption = "Flatten ";
            this.adxPivotFlattenx.ControlTag = "8d2882b9-856d-4095-8a15-d6709472c4cf";
            this.adxPivotFlattenx.DescriptionText = "Flatten the pivot table to use as a \"data mine\"";
            this.adxPivotFlattenx.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotFlattenx.Temporary = true;
            this.adxPivotFlattenx.UpdateCounter = 8;
            this.adxPivotFlattenx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxPivotFlatten_Click);
            // 
            // adxPivotCellStylesx
            // 
            this.adxPivotCellStylesx.Caption = "Apply Cell Styles";
            this.adxPivotCellStylesx.ControlTag = "f3efe032-951d-4ec6-96dd-75ae2b7d4ff2";
            this.adxPivotCellStylesx.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotCellStylesx.Temporary = true;
            this.adxPivotCellStylesx.UpdateCounter = 5;
            this.adxPivotCellStylesx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxPivotCellStyles_Click);
            // 
            // adxDPTControl
            // 
            this.adxDPTControl.CommandBarName = "Button";
            this.adxDPTControl.CommandBarTag = "29d7caed-d37e-4d6b-b04f-4e903bae40e7";
            this.adxDPTControl.Controls.Add(this.adxDPTRefreshDropdown);
            this.adxDPTControl.Controls.Add(this.adxListDPTEditConnectionx);
            this.adxDPTControl.Controls.Add(this.adxListColumnNameMappingsx);
            this.adxDPTControl.Controls.Add(this.adxLOSendHeadersx);
            this.adxDPTControl.Controls.Add(this.adxLOSendDatax);
            this.adxDPTControl.Controls.Add(this.adxListFormatToPublishx);
            this.adxDPTControl.SupportedApp = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.adxDPTControl.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.adxDPTControl.Temporary = true;
            this.adxDPTControl.UpdateCounter = 8;
            // 
            // adxDPTRefreshDropdown
            // 
            this.adxDPTRefreshDropdown.Caption = "DPT Refresh";
            this.adxDPTRefreshDropdown.ControlTag = "3bf330ef-8927-4311-8889-f2cee58adb0c";
            this.adxDPTRefreshDropdown.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxDPTRefreshDropdown.Temporary = true;
            this.adxDPTRefreshDropdown.UpdateCounter = 6;
            this.adxDPTRefreshDropdown.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxDPTRefreshDropdown_Click);
            // 
            // adxListDPTEditConnectionx
            // 
            this.adxListDPTEditConnectionx.Caption = "DPT Edit Connection";
            this.adxListDPTEditConnectionx.ControlTag = "9b201f92-e7ad-4099-90d0-6afa7d1601f1";
            this.adxListDPTEditConnectionx.Temporary = true;
            this.adxListDPTEditConnectionx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxListDPTEditConnection_Click);
            // 
            // adxListColumnNameMappingsx
            // 
            this.adxListColumnNameMappingsx.Caption = "DPT Column Mappings";
            this.adxListColumnNameMappingsx.ControlTag = "e3c9c205-9f73-4194-a433-684179a9f5dd";
            this.adxListColumnNameMappingsx.Temporary = true;
            this.adxListColumnNameMappingsx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxListColumnNameMappings_Click);
            // 
            // adxLOSendHeadersx
            // 
            this.adxLOSendHeadersx.Caption = "Send with Headers";
            this.adxLOSendHeadersx.ControlTag = "7d7187e3-9c14-4e76-b0eb-ad0d4abf0d3d";
            this.adxLOSendHeadersx.Temporary = true;
            this.adxLOSendHeadersx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxLOSendHeaders_Click);
            // 
            // adxLOSendDatax
            // 
            this.adxLOSendDatax.Caption = "Send Data Only";
            this.adxLOSendDatax.ControlTag = "ef2d9d8d-d94a-48e6-9d64-854398a9f018";
            this.adxLOSendDatax.Temporary = true;
            this.adxLOSendDatax.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxLOSendData_Click);
            // 
            // adxListFormatToPublishx
            // 
            this.adxListFormatToPublishx.Caption = "DPT Format to Publish";
            this.adxListFormatToPublishx.ControlTag = "dc6e022b-0d23-462e-acd4-e293e22d3f0c";
            this.adxListFormatToPublishx.Temporary = true;
            this.adxListFormatToPublishx.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxListFormatToPublish_Click);
            // 
            // adxWordLinkRibbonContext
            // 
            this.adxWordLinkRibbonContext.ContextMenuNames.AddRange(new string[] {
            "Word.ContextMenuOleObject",
            "Word.ContextMenuField",
            "Word.ContextMenuFieldDisplay",
            "Word.ContextMenuTextLinked",
            "Word.ContextMenuPicture",
            "Word.ContextMenuActiveXControl",
            "Word.ContextMenuFieldForm",
            "Word.ContextMenuInlineActiveXControl",
            "Word.ContextMenuInlinePicture",
            "Word.ContextMenuDrawnObject",
            "Word.ContextMenuOleObject"});
            this.adxWordLinkRibbonContext.Controls.Add(this.adxDPTWordLinkProps);
            this.adxWordLinkRibbonContext.Controls.Add(this.btnDPTUpdateLink);
            this.adxWordLinkRibbonContext.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxDPTWordLinkProps
            // 
            this.adxDPTWordLinkProps.Caption = "DPT Link Properties...";
            this.adxDPTWordLinkProps.Id = "adxRibbonButton_0238a5ce124d43d6965c96649e61b094";
            this.adxDPTWordLinkProps.Image = 26;
            this.adxDPTWordLinkProps.ImageList = this.dptImageList;
            this.adxDPTWordLinkProps.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxDPTWordLinkProps.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxDPTWordLinkProps.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxDPTWordLinkProps_OnClick);
            // 
            // btnDPTUpdateLink
            // 
            this.btnDPTUpdateLink.Caption = "DPT Update Link";
            this.btnDPTUpdateLink.Id = "adxRibbonButton_c1d639fe3379490cac46ccb703c18782";
            this.btnDPTUpdateLink.Image = 10;
            this.btnDPTUpdateLink.ImageList = this.dptImageList;
            this.btnDPTUpdateLink.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDPTUpdateLink.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.btnDPTUpdateLink.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.btnDPTUpdateLink_OnClick);
            // 
            // adxWordTableRibbonContext
            // 
            this.adxWordTableRibbonContext.ContextMenuNames.AddRange(new string[] {
            "Word.ContextMenuTable",
            "Word.ContextMenuTableWholeLinked",
            "Word.ContextMenuTableCell",
            "Word.ContextMenuTableWhole"});
            this.adxWordTableRibbonContext.Controls.Add(this.adxWordFixTableColumns);
            this.adxWordTableRibbonContext.Controls.Add(this.adxWordTablePanel);
            this.adxWordTableRibbonContext.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxWordFixTableColumns
            // 
            this.adxWordFixTableColumns.Caption = "DPT Fix Column Widths";
            this.adxWordFixTableColumns.Description = "Make the widths of the columns match the header row";
            this.adxWordFixTableColumns.Id = "adxRibbonButton_2d1d096ea1714afabb53a150b28e6f53";
            this.adxWordFixTableColumns.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordFixTableColumns.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxWordFixTableColumns.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxWordFixTableColumns_OnClick);
            // 
            // adxWordTablePanel
            // 
            this.adxWordTablePanel.Caption = "DPT Panel";
            this.adxWordTablePanel.Controls.Add(this.adxWordPanelTopM);
            this.adxWordTablePanel.Controls.Add(this.adxWordPanelTopP);
            this.adxWordTablePanel.Controls.Add(this.adxWordPanelBottomM);
            this.adxWordTablePanel.Controls.Add(this.adxWordPanelBottomP);
            this.adxWordTablePanel.Controls.Add(this.adxRibbonMenuSeparator1);
            this.adxWordTablePanel.Controls.Add(this.adxWordPanelNone);
            this.adxWordTablePanel.Id = "adxRibbonMenu_c089051733754ac3a0b59c378666d0b9";
            this.adxWordTablePanel.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordTablePanel.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxWordPanelTopM
            // 
            this.adxWordPanelTopM.Caption = "Top in Margin";
            this.adxWordPanelTopM.Id = "adxRibbonButton_2db4eb669e474d65b26be1713aba7df7";
            this.adxWordPanelTopM.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordPanelTopM.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxWordPanelTopM.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxWordPanelTopM_OnClick);
            // 
            // adxWordPanelTopP
            // 
            this.adxWordPanelTopP.Caption = "Top across Page";
            this.adxWordPanelTopP.Id = "adxRibbonButton_8934e9627b7f49ca9e2102550171c831";
            this.adxWordPanelTopP.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordPanelTopP.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxWordPanelTopP.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxWordPanelTopP_OnClick);
            // 
            // adxWordPanelBottomM
            // 
            this.adxWordPanelBottomM.Caption = "Bottom in Margin";
            this.adxWordPanelBottomM.Id = "adxRibbonButton_69b6d2e35c89455780506109b3a7f9a1";
            this.adxWordPanelBottomM.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordPanelBottomM.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxWordPanelBottomM.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxWordPanelBottomM_OnClick);
            // 
            // adxWordPanelBottomP
            // 
            this.adxWordPanelBottomP.Caption = "Bottom across Page";
            this.adxWordPanelBottomP.Id = "adxRibbonButton_1ccfa096c7474214872f980abed573c4";
            this.adxWordPanelBottomP.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordPanelBottomP.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxWordPanelBottomP.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxWordPanelBottomP_OnClick);
            // 
            // adxRibbonMenuSeparator1
            // 
            this.adxRibbonMenuSeparator1.Caption = "adxRibbonMenuSeparator1";
            this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_05be87adda494f838bd3d57d02e392a3";
            this.adxRibbonMenuSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxWordPanelNone
            // 
            this.adxWordPanelNone.Caption = "In Line";
            this.adxWordPanelNone.Id = "adxRibbonButton_a9ede16e61284d23ba44c52e16e17bf4";
            this.adxWordPanelNone.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxWordPanelNone.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxWordPanelNone.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxWordPanelNone_OnClick);
            // 
            // adxWordEvents
            // 
            this.adxWordEvents.WindowActivate += new AddinExpress.MSO.ADXHostWindow_EventHandler(this.adxWordEvents_WindowActivate);
            // 
            // adxExcelChartCxt
            // 
            this.adxExcelChartCxt.ContextMenuNames.AddRange(new string[] {
            "Excel.ContextMenuChartArea",
            "Excel.ContextMenuChartPlotArea"});
            this.adxExcelChartCxt.Controls.Add(this.adxChartTransparent);
            this.adxExcelChartCxt.Controls.Add(this.adxDPTSimplify);
            this.adxExcelChartCxt.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // adxChartTransparent
            // 
            this.adxChartTransparent.Caption = "Transparent";
            this.adxChartTransparent.Id = "adxRibbonButton_c50327fa863449ec9eb7f47f1df8b1b2";
            this.adxChartTransparent.Image = 34;
            this.adxChartTransparent.ImageList = this.dptImageList;
            this.adxChartTransparent.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxChartTransparent.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.adxChartTransparent.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxChartTransparent_OnClick);
            // 
            // adxDPTSimplify
            // 
            this.adxDPTSimplify.Caption = "DPT Simplify";
            this.adxDPTSimplify.Id = "adxRibbonButton_0f1bb0f45bad432e8d13cee75d801923";
            this.adxDPTSimplify.Image = 31;
            this.adxDPTSimplify.ImageList = this.dptImageList;
            this.adxDPTSimplify.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxDPTSimplify.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.adxDPTSimplify.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxDPTSimplify_OnClick);
            // 
            // adxExcelListRibbonCxt
            // 
            this.adxExcelListRibbonCxt.ContextMenuNames.AddRange(new string[] {
            "Excel.ContextMenuListRange",
            "Excel.ContextMenuListRangeLayout"});
            this.adxExcelListRibbonCxt.Controls.Add(this.adxListDPTRefresh);
            this.adxExcelListRibbonCxt.Controls.Add(this.adxListDPTEditConnection);
            this.adxExcelListRibbonCxt.Controls.Add(this.adxListColumnNameMappings);
            this.adxExcelListRibbonCxt.Controls.Add(this.adxListFormatToPublish);
            this.adxExcelListRibbonCxt.Controls.Add(this.adxRibbonMenu1);
            this.adxExcelListRibbonCxt.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxListDPTRefresh
            // 
            this.adxListDPTRefresh.Caption = "DPT Refresh";
            this.adxListDPTRefresh.Id = "adxRibbonButton_99077edb03564859bd8a34a11d8b2b6d";
            this.adxListDPTRefresh.Image = 20;
            this.adxListDPTRefresh.ImageList = this.dptImageList;
            this.adxListDPTRefresh.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxListDPTRefresh.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxListDPTRefresh.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxListDPTRefresh_OnClick);
            // 
            // adxListDPTEditConnection
            // 
            this.adxListDPTEditConnection.Caption = "DPT Edit Connection";
            this.adxListDPTEditConnection.Id = "adxRibbonButton_f5ef5ac69d914f4c931bcb3bc279d24f";
            this.adxListDPTEditConnection.Image = 14;
            this.adxListDPTEditConnection.ImageList = this.dptImageList;
            this.adxListDPTEditConnection.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxListDPTEditConnection.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxListDPTEditConnection.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxListDPTEditConnection_OnClick);
            // 
            // adxListColumnNameMappings
            // 
            this.adxListColumnNameMappings.Caption = "DPT Column Mappings";
            this.adxListColumnNameMappings.Id = "adxRibbonButton_f8c87e60548e4c4ebf1fd76261d4409f";
            this.adxListColumnNameMappings.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxListColumnNameMappings.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxListColumnNameMappings.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxListColumnNameMappings_OnClick);
            // 
            // adxListFormatToPublish
            // 
            this.adxListFormatToPublish.Caption = "DPT Format to Publish";
            this.adxListFormatToPublish.Id = "adxRibbonButton_4b3065fc23bc418786c4e1a24d9f5df7";
            this.adxListFormatToPublish.Image = 29;
            this.adxListFormatToPublish.ImageList = this.dptImageList;
            this.adxListFormatToPublish.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxListFormatToPublish.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxListFormatToPublish.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxListFormatToPublish_OnClick);
            // 
            // adxRibbonMenu1
            // 
            this.adxRibbonMenu1.Caption = "Send to Word";
            this.adxRibbonMenu1.Controls.Add(this.adxLOSendHeaders);
            this.adxRibbonMenu1.Controls.Add(this.adxLOSendData);
            this.adxRibbonMenu1.Id = "adxRibbonMenu_c1264072aaa34fbba6f164f41a416649";
            this.adxRibbonMenu1.Image = 26;
            this.adxRibbonMenu1.ImageList = this.dptImageList;
            this.adxRibbonMenu1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxLOSendHeaders
            // 
            this.adxLOSendHeaders.Caption = "Send with Headers";
            this.adxLOSendHeaders.Id = "adxRibbonButton_ecb862855d6645c38df8bb77f11f951c";
            this.adxLOSendHeaders.Image = 24;
            this.adxLOSendHeaders.ImageList = this.dptImageList;
            this.adxLOSendHeaders.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxLOSendHeaders.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxLOSendHeaders.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxLOSendHeaders_OnClick);
            // 
            // adxLOSendData
            // 
            this.adxLOSendData.Caption = "Send Data Only";
            this.adxLOSendData.Id = "adxRibbonButton_b7db0e13ccc140a48c279aebe48d1193";
            this.adxLOSendData.Image = 23;
            this.adxLOSendData.ImageList = this.dptImageList;
            this.adxLOSendData.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxLOSendData.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxLOSendData.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxLOSendData_OnClick);
            // 
            // adxExcelPivotRibbonCxt
            // 
            this.adxExcelPivotRibbonCxt.ContextMenuNames.AddRange(new string[] {
            "Excel.ContextMenuPivotTable"});
            this.adxExcelPivotRibbonCxt.Controls.Add(this.adxDPTRefresh);
            this.adxExcelPivotRibbonCxt.Controls.Add(this.adxDPTEditConnection);
            this.adxExcelPivotRibbonCxt.Controls.Add(this.adxPivotSendtoWord);
            this.adxExcelPivotRibbonCxt.Controls.Add(this.adxRibbonMenu2);
            this.adxExcelPivotRibbonCxt.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxDPTRefresh
            // 
            this.adxDPTRefresh.Caption = "DPT Refresh";
            this.adxDPTRefresh.Id = "adxRibbonButton_acbe3b9d53b14347815f5cc369d85992";
            this.adxDPTRefresh.Image = 20;
            this.adxDPTRefresh.ImageList = this.dptImageList;
            this.adxDPTRefresh.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxDPTRefresh.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxDPTRefresh.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxDPTRefresh_OnClick);
            // 
            // adxDPTEditConnection
            // 
            this.adxDPTEditConnection.Caption = "DPT Edit Connection";
            this.adxDPTEditConnection.Id = "adxRibbonButton_2b143e4900b543019fa62d2170d51b7c";
            this.adxDPTEditConnection.Image = 14;
            this.adxDPTEditConnection.ImageList = this.dptImageList;
            this.adxDPTEditConnection.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxDPTEditConnection.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxDPTEditConnection.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxDPTEditConnection_OnClick);
            // 
            // adxPivotSendtoWord
            // 
            this.adxPivotSendtoWord.Caption = "Send To Word";
            this.adxPivotSendtoWord.Id = "adxRibbonButton_38a14226571c4b319db353727b5fbc4b";
            this.adxPivotSendtoWord.Image = 26;
            this.adxPivotSendtoWord.ImageList = this.dptImageList;
            this.adxPivotSendtoWord.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotSendtoWord.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxPivotSendtoWord.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxPivotSendtoWord_OnClick);
            // 
            // adxRibbonMenu2
            // 
            this.adxRibbonMenu2.Caption = "DPT Layout";
            this.adxRibbonMenu2.Controls.Add(this.adxPivotSimplify);
            this.adxRibbonMenu2.Controls.Add(this.adxPivotFlatten);
            this.adxRibbonMenu2.Controls.Add(this.adxPivotCellStyles);
            this.adxRibbonMenu2.Controls.Add(this.adxRibbonMenuSeparator2);
            this.adxRibbonMenu2.Controls.Add(this.adxPivotToXml);
            this.adxRibbonMenu2.Id = "adxRibbonMenu_44165b36e2dc48689a46fcfce2ed85f2";
            this.adxRibbonMenu2.Image = 25;
            this.adxRibbonMenu2.ImageList = this.dptImageList;
            this.adxRibbonMenu2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu2.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxPivotSimplify
            // 
            this.adxPivotSimplify.Caption = "Simplify";
            this.adxPivotSimplify.Id = "adxRibbonButton_1f88a8f02df84acb9e12605000d5e8d1";
            this.adxPivotSimplify.Image = 31;
            this.adxPivotSimplify.ImageList = this.dptImageList;
            this.adxPivotSimplify.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotSimplify.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxPivotSimplify.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxPivotSimplify_OnClick);
            // 
            // adxPivotFlatten
            // 
            this.adxPivotFlatten.Caption = "Flatten";
            this.adxPivotFlatten.Id = "adxRibbonButton_42a742ec02d84ce380863fd929806509";
            this.adxPivotFlatten.Image = 30;
            this.adxPivotFlatten.ImageList = this.dptImageList;
            this.adxPivotFlatten.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotFlatten.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxPivotFlatten.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxPivotFlatten_OnClick);
            // 
            // adxPivotCellStyles
            // 
            this.adxPivotCellStyles.Caption = "Apply Cell Styles";
            this.adxPivotCellStyles.Id = "adxRibbonButton_087165d95ace48e5ad159ee6cf252275";
            this.adxPivotCellStyles.Image = 29;
            this.adxPivotCellStyles.ImageList = this.dptImageList;
            this.adxPivotCellStyles.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotCellStyles.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxPivotCellStyles.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxPivotCellStyles_OnClick);
            // 
            // adxRibbonMenuSeparator2
            // 
            this.adxRibbonMenuSeparator2.Caption = "adxRibbonMenuSeparator2";
            this.adxRibbonMenuSeparator2.Id = "adxRibbonMenuSeparator_a10ce9a6ccd54cf3b0050fb4776e3e77";
            this.adxRibbonMenuSeparator2.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            // 
            // adxPivotToXml
            // 
            this.adxPivotToXml.Caption = "DPT Pivot Layout";
            this.adxPivotToXml.Id = "adxRibbonButton_18bc7cee367049f8b659c07f8ebf5006";
            this.adxPivotToXml.Image = 25;
            this.adxPivotToXml.ImageList = this.dptImageList;
            this.adxPivotToXml.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxPivotToXml.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook | AddinExpress.MSO.ADXRibbons.msrWordDocument;
            this.adxPivotToXml.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxPivotToXml_OnClick);
            // 
            // AddinModule
            // 
            this.AddinName = "Data Publisher's Toolkit";
            this.Description = "Tools for presenting dynamic, formatted data in Excel and Word";
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel | AddinExpress.MSO.ADXOfficeHostApp.ohaWord;
            this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
        }
    }
}
