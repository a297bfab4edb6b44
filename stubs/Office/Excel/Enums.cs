/*
 * Stand-in for the Excel object model: the XlXxx enumerations the add-in uses, with Excel's own
 * numeric values.
 */
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAxisGroup { xlPrimary = 1, xlSecondary = 2 }
    public enum XlAxisType { xlCategory = 1, xlValue = 2, xlSeriesAxis = 3 }
    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }
    public enum XlBordersIndex { xlDiagonalDown = 5, xlDiagonalUp = 6, xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10, xlInsideVertical = 11, xlInsideHorizontal = 12 }
    public enum XlBuiltInDialog { xlDialogOpen = 1, xlDialogSaveAs = 5 }
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135, xlCalculationSemiautomatic = 2 }
    public enum XlCellInsertionMode { xlOverwriteCells = 0, xlInsertDeleteCells = 1, xlInsertEntireRows = 2 }
    public enum XlChartType
    {
        xlArea = 1, xlLine = 4, xlPie = 5, xlColumnClustered = 51, xlBarClustered = 57, xlLineStacked = 63, xlLineStacked100 = 64,
        xlLineMarkers = 65, xlLineMarkersStacked = 66, xlLineMarkersStacked100 = 67, xlPieOfPie = 68, xlPieExploded = 69,
        xl3DPieExploded = 70, xlBarOfPie = 71, xlSurface = 83, xlSurfaceWireframe = 84, xlSurfaceTopView = 85,
        xlSurfaceTopViewWireframe = 86, xl3DPie = -4102, xlXYScatter = -4169
    }
    public enum XlCmdType { xlCmdCube = 1, xlCmdSql = 2, xlCmdTable = 3, xlCmdDefault = 4, xlCmdList = 5 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }
    public enum XlConstants { xlSolid = 1, xlAutomatic = -4105, xlColorIndexNone = -4142, xlNone = -4142 }
    public enum XlConsolidationFunction { xlSum = -4157, xlCount = -4112, xlAverage = -4106, xlMax = -4136, xlMin = -4139 }
    public enum XlConnectionType { xlConnectionTypeOLEDB = 1, xlConnectionTypeODBC = 2 }
    public enum XlFormControl { xlButtonControl = 0, xlCheckBox = 1, xlDropDown = 2, xlEditBox = 3, xlGroupBox = 4, xlLabel = 5, xlListBox = 6, xlOptionButton = 7, xlScrollBar = 8, xlSpinner = 9 }
    public enum XlHAlign { xlHAlignGeneral = 1, xlHAlignLeft = -4131, xlHAlignCenter = -4108, xlHAlignRight = -4152 }
    public enum XlLayoutFormType { xlOutline = 1, xlTabular = 0 }
    public enum XlLayoutRowType { xlCompactRow = 0, xlTabularRow = 1, xlOutlineRow = 2 }
    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDot = -4118, xlLineStyleNone = -4142 }
    public enum XlPivotFieldCalculation { xlNoAdditionalCalculation = -4143, xlDifferenceFrom = 2, xlPercentOf = 3, xlPercentDifferenceFrom = 4, xlRunningTotal = 5, xlPercentOfRow = 6, xlPercentOfColumn = 7, xlPercentOfTotal = 8, xlIndex = 9 }
    public enum XlPivotFieldOrientation { xlHidden = 0, xlRowField = 1, xlColumnField = 2, xlPageField = 3, xlDataField = 4 }
    public enum XlPivotTableSourceType { xlDatabase = 1, xlExternal = 2 }
    public enum XlSortOrder { xlAscending = 1, xlDescending = 2 }
    public enum XlTickMark { xlTickMarkCross = 4, xlTickMarkInside = 2, xlTickMarkNone = -4142, xlTickMarkOutside = 3 }
    public enum XlUnderlineStyle { xlUnderlineStyleNone = -4142, xlUnderlineStyleSingle = 2 }
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignTop = -4160 }
}
