/*
 * Holds constant script file names in nested classes, one class per group. Four groups build each
 * name by joining their Root prefix to a file name, so BienBan.GetAll becomes
 * "BienBan.BienBan_GetAll.sql"; Migrate uses bare names.
 */
namespace DevExpress.Data.SqlResources {
    public static class SqlScripts {
        public static class BienBan {
            /// <summary>
            /// Root is const, so each joined name is folded in at compile time, and assemblies that
            /// use these constants keep the old text until they are rebuilt.
            /// </summary>
            const string Root = "BienBan.";
            public const string GetAll = Root + "BienBan_GetAll.sql";
            public const string GetFileDataById = Root + "BienBan_Get_FileData_ById.sql";
            public const string UpdateFileData = Root + "BienBan_Update_FileData.sql";
        }

        public static class FCategoryReadExcel {
            const string Root = "FCategoryReadExcel.";
            public const string CreateTable = Root + "FCategoryReadExcel_CreateTable.sql";
        }

        public static class FInfoReadExcel {
            const string Root = "FInfoReadExcel.";
            public const string CreateTable = Root + "FInfoReadExcel_CreateTable.sql";
        }

        public static class Migrate {
            /// <summary>
            /// No Root prefix here, so these names differ in form from every other group's.
            /// </summary>
            public const string GetUserTables = "Migrate_GetUserTables.sql";
            public const string GetTableCreateSql = "Migrate_GetTableCreateSql.sql";
            public const string GetTableColumns = "Migrate_GetTableColumns.sql";
        }

        public static class TemplateResource {
            const string Root = "TemplateResource.";
            public const string CreateTable = Root + "TemplateResource_CreateTable.sql";
            public const string Upsert = Root + "TemplateResource_Upsert.sql";
            public const string GetByCode = Root + "TemplateResource_GetByCode.sql";
            public const string GetAllActive = Root + "TemplateResource_GetAllActive.sql";
            public const string DeleteByCode = Root + "TemplateResource_DeleteByCode.sql";
            public const string GetByGroup = Root + "TemplateResource_GetByGroup.sql";
        }
    }
}
