namespace RenreVex.Properties
{
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenreVex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap Add {
            get {
                object obj = ResourceManager.GetObject("Add", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BMP_STATES {
            get {
                object obj = ResourceManager.GetObject("BMP_STATES", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Delete {
            get {
                object obj = ResourceManager.GetObject("Delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Edit {
            get {
                object obj = ResourceManager.GetObject("Edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_HELP {
            get {
                object obj = ResourceManager.GetObject("ICO_HELP", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_INFORMATION {
            get {
                object obj = ResourceManager.GetObject("ICO_INFORMATION", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_LANGUAGE {
            get {
                object obj = ResourceManager.GetObject("ICO_LANGUAGE", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_LICENSE {
            get {
                object obj = ResourceManager.GetObject("ICO_LICENSE", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_MAIN {
            get {
                object obj = ResourceManager.GetObject("ICO_MAIN", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_OPTIONS {
            get {
                object obj = ResourceManager.GetObject("ICO_OPTIONS", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_REGISTER {
            get {
                object obj = ResourceManager.GetObject("ICO_REGISTER", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ICO_URL {
            get {
                object obj = ResourceManager.GetObject("ICO_URL", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Information {
            get {
                object obj = ResourceManager.GetObject("Information", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Information1 {
            get {
                object obj = ResourceManager.GetObject("Information1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] KEYS_DATA {
            get {
                object obj = ResourceManager.GetObject("KEYS_DATA", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Load {
            get {
                object obj = ResourceManager.GetObject("Load", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Save {
            get {
                object obj = ResourceManager.GetObject("Save", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Save1 {
            get {
                object obj = ResourceManager.GetObject("Save1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SelectRange {
            get {
                object obj = ResourceManager.GetObject("SelectRange", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить.
        /// </summary>
        internal static string STR_ADD {
            get {
                return ResourceManager.GetString("STR_ADD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавление правила.
        /// </summary>
        internal static string STR_ADD_RULE {
            get {
                return ResourceManager.GetString("STR_ADD_RULE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на All ranges  which you marked for handling must have been included in the ranges, which you select for handling.
        /// </summary>
        internal static string STR_ADDRANGE_INCLUDED {
            get {
                return ResourceManager.GetString("STR_ADDRANGE_INCLUDED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Все открытые книги.
        /// </summary>
        internal static string STR_ALL_OPEN_BOOKS {
            get {
                return ResourceManager.GetString("STR_ALL_OPEN_BOOKS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Метод поиска и замены уже выполняется в тек книге. Дождитесь окончания процесса поиска и замены.
        /// </summary>
        internal static string STR_ALREADY_STARTED {
            get {
                return ResourceManager.GetString("STR_ALREADY_STARTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MLS&amp;R.
        /// </summary>
        internal static string STR_APPNAME {
            get {
                return ResourceManager.GetString("STR_APPNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &amp;О программе....
        /// </summary>
        internal static string STR_BTN_ABOUT {
            get {
                return ResourceManager.GetString("STR_BTN_ABOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Английский.
        /// </summary>
        internal static string STR_BTN_ENGLISH {
            get {
                return ResourceManager.GetString("STR_BTN_ENGLISH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пом&amp;ощь....
        /// </summary>
        internal static string STR_BTN_HELP {
            get {
                return ResourceManager.GetString("STR_BTN_HELP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MLS&amp;R в сети Интернет.
        /// </summary>
        internal static string STR_BTN_HOMEPAGE {
            get {
                return ResourceManager.GetString("STR_BTN_HOMEPAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Условия   &amp;использования....
        /// </summary>
        internal static string STR_BTN_LICENSE {
            get {
                return ResourceManager.GetString("STR_BTN_LICENSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на М&amp;енеджер задач.
        /// </summary>
        internal static string STR_BTN_MAIN {
            get {
                return ResourceManager.GetString("STR_BTN_MAIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &amp;Регистрация....
        /// </summary>
        internal static string STR_BTN_REGISTER {
            get {
                return ResourceManager.GetString("STR_BTN_REGISTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Русский.
        /// </summary>
        internal static string STR_BTN_RUSSIAN {
            get {
                return ResourceManager.GetString("STR_BTN_RUSSIAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &amp;Параметры....
        /// </summary>
        internal static string STR_BTN_SETTINGS {
            get {
                return ResourceManager.GetString("STR_BTN_SETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Встроенное свойство.
        /// </summary>
        internal static string STR_BUILT_IN_PROP {
            get {
                return ResourceManager.GetString("STR_BUILT_IN_PROP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Встроенные.
        /// </summary>
        internal static string STR_BUILT_IN_PROPERTIES {
            get {
                return ResourceManager.GetString("STR_BUILT_IN_PROPERTIES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        internal static string STR_CANCEL {
            get {
                return ResourceManager.GetString("STR_CANCEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ячейка.
        /// </summary>
        internal static string STR_CELL {
            get {
                return ResourceManager.GetString("STR_CELL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формула.
        /// </summary>
        internal static string STR_CELL_FORMULA {
            get {
                return ResourceManager.GetString("STR_CELL_FORMULA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение.
        /// </summary>
        internal static string STR_CELL_VALUE {
            get {
                return ResourceManager.GetString("STR_CELL_VALUE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формулы.
        /// </summary>
        internal static string STR_CELLS_FORMULAS {
            get {
                return ResourceManager.GetString("STR_CELLS_FORMULAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значения.
        /// </summary>
        internal static string STR_CELLS_VALUES {
            get {
                return ResourceManager.GetString("STR_CELLS_VALUES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть.
        /// </summary>
        internal static string STR_CLOSE {
            get {
                return ResourceManager.GetString("STR_CLOSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Командная строка.
        /// </summary>
        internal static string STR_CMD_BAR {
            get {
                return ResourceManager.GetString("STR_CMD_BAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарий.
        /// </summary>
        internal static string STR_COMMENT {
            get {
                return ResourceManager.GetString("STR_COMMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарии.
        /// </summary>
        internal static string STR_COMMENTS {
            get {
                return ResourceManager.GetString("STR_COMMENTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для сохранения списка правил нажмите кнопку Сохранить и укажите путь и имя файла, который будет содержать список.
        /// </summary>
        internal static string STR_COMPLETE_LIST {
            get {
                return ResourceManager.GetString("STR_COMPLETE_LIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заказное свойство.
        /// </summary>
        internal static string STR_CUSTOM_PROP {
            get {
                return ResourceManager.GetString("STR_CUSTOM_PROP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заказные.
        /// </summary>
        internal static string STR_CUSTOM_PROPERTIES {
            get {
                return ResourceManager.GetString("STR_CUSTOM_PROPERTIES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        internal static string STR_DELETE {
            get {
                return ResourceManager.GetString("STR_DELETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По тексту примечания и по формуле.
        /// </summary>
        internal static string STR_DETAILS {
            get {
                return ResourceManager.GetString("STR_DETAILS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Критерии поиска.
        /// </summary>
        internal static string STR_DETAILSDLG_CAPT {
            get {
                return ResourceManager.GetString("STR_DETAILSDLG_CAPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ...
        /// </summary>
        internal static string STR_DOTS {
            get {
                return ResourceManager.GetString("STR_DOTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Спуск.
        /// </summary>
        internal static string STR_DOWN {
            get {
                return ResourceManager.GetString("STR_DOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактирование правила.
        /// </summary>
        internal static string STR_EDIT_RULE {
            get {
                return ResourceManager.GetString("STR_EDIT_RULE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Всю книгу.
        /// </summary>
        internal static string STR_ENTIRE_BOOK {
            get {
                return ResourceManager.GetString("STR_ENTIRE_BOOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Весь лист.
        /// </summary>
        internal static string STR_ENTIRE_SHEET {
            get {
                return ResourceManager.GetString("STR_ENTIRE_SHEET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникла ошибка - {0}.
        /// </summary>
        internal static string STR_ERROR_OCCURS {
            get {
                return ResourceManager.GetString("STR_ERROR_OCCURS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на \\|*?&lt;&gt;.^$[(+;.
        /// </summary>
        internal static string STR_ESCAPE_SPEC_CHAR {
            get {
                return ResourceManager.GetString("STR_ESCAPE_SPEC_CHAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Все.
        /// </summary>
        internal static string STR_FIND_ALL {
            get {
                return ResourceManager.GetString("STR_FIND_ALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найти.
        /// </summary>
        internal static string STR_FIND_WHAT {
            get {
                return ResourceManager.GetString("STR_FIND_WHAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найдено {0} объектов.
        /// </summary>
        internal static string STR_FMT_OBJECTS_FOUND {
            get {
                return ResourceManager.GetString("STR_FMT_OBJECTS_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нижний.
        /// </summary>
        internal static string STR_FOOTER {
            get {
                return ResourceManager.GetString("STR_FOOTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нижние.
        /// </summary>
        internal static string STR_FOOTERS {
            get {
                return ResourceManager.GetString("STR_FOOTERS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формат.
        /// </summary>
        internal static string STR_FORMAT {
            get {
                return ResourceManager.GetString("STR_FORMAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формулы.
        /// </summary>
        internal static string STR_FORMULAS {
            get {
                return ResourceManager.GetString("STR_FORMULAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формулы ИЛИ значения.
        /// </summary>
        internal static string STR_FORMULAS_XOR_VALUES {
            get {
                return ResourceManager.GetString("STR_FORMULAS_XOR_VALUES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Верхний.
        /// </summary>
        internal static string STR_HEADER {
            get {
                return ResourceManager.GetString("STR_HEADER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Верхние.
        /// </summary>
        internal static string STR_HEADERS {
            get {
                return ResourceManager.GetString("STR_HEADERS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Помощь.
        /// </summary>
        internal static string STR_HELP {
            get {
                return ResourceManager.GetString("STR_HELP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на %PROGRAMFILES%\Microsoft Office\Работа с Excel - 64 правила.chm.
        /// </summary>
        internal static string STR_HELP_FILE {
            get {
                return ResourceManager.GetString("STR_HELP_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Домашняя.
        /// </summary>
        internal static string STR_HOMEPAGE {
            get {
                return ResourceManager.GetString("STR_HOMEPAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Гиперссылка.
        /// </summary>
        internal static string STR_HYPERLINK {
            get {
                return ResourceManager.GetString("STR_HYPERLINK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Гиперссылки.
        /// </summary>
        internal static string STR_HYPERLINK_ADDRESSES {
            get {
                return ResourceManager.GetString("STR_HYPERLINK_ADDRESSES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Язык интерфейса уже выбран.
        /// </summary>
        internal static string STR_LANGUAGE_CHANGED {
            get {
                return ResourceManager.GetString("STR_LANGUAGE_CHANGED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Ссылка.
        /// </summary>
        internal static string STR_LINK {
            get {
                return ResourceManager.GetString("STR_LINK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ссылки.
        /// </summary>
        internal static string STR_LINKS {
            get {
                return ResourceManager.GetString("STR_LINKS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузить.
        /// </summary>
        internal static string STR_LOAD {
            get {
                return ResourceManager.GetString("STR_LOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MLS&amp;R: 64 комплексных правила поиска и замены в текстах, формулах и Web-документах.
        /// </summary>
        internal static string STR_MAIN_CAPT {
            get {
                return ResourceManager.GetString("STR_MAIN_CAPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регистр.
        /// </summary>
        internal static string STR_MATCH_CASE {
            get {
                return ResourceManager.GetString("STR_MATCH_CASE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Содержимое ячейки.
        /// </summary>
        internal static string STR_MATCH_CONTENT {
            get {
                return ResourceManager.GetString("STR_MATCH_CONTENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск завершен. Ничего не найдено.
        /// </summary>
        internal static string STR_NOT_FOUND {
            get {
                return ResourceManager.GetString("STR_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ок.
        /// </summary>
        internal static string STR_OK {
            get {
                return ResourceManager.GetString("STR_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Книги Excel (*.xls;*.xlt;*.xlw)|*.xls;*.xlt;*.xlw|Книги Excel 2007 (*.xlsx;*.xlsm;*.xltx;*.xltm)|*.xlsx;*.xlsm;*.xltx;*.xltm|Все файлы (*.*)|*.*.
        /// </summary>
        internal static string STR_OPENFILEDIALOG_FILTER {
            get {
                return ResourceManager.GetString("STR_OPENFILEDIALOG_FILTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите диапазон, в котором необходимо выполнить поиск и замену..
        /// </summary>
        internal static string STR_PICKRANGE_PROMT {
            get {
                return ResourceManager.GetString("STR_PICKRANGE_PROMT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор диапазона.
        /// </summary>
        internal static string STR_PICKRANGE_TITLE {
            get {
                return ResourceManager.GetString("STR_PICKRANGE_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пожалуйста, подождите. Выполняется замена: часть {0} из {1}..
        /// </summary>
        internal static string STR_PLEASEWAIT_REPLACE_FMT {
            get {
                return ResourceManager.GetString("STR_PLEASEWAIT_REPLACE_FMT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пожалуйста, подождите. Выполняется поиск: часть {0} из {1}..
        /// </summary>
        internal static string STR_PLEASEWAIT_SEARCH_FMT {
            get {
                return ResourceManager.GetString("STR_PLEASEWAIT_SEARCH_FMT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Описание приложения.
        /// </summary>
        internal static string STR_POPUP_HELP {
            get {
                return ResourceManager.GetString("STR_POPUP_HELP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменить язык интерфейса.
        /// </summary>
        internal static string STR_POPUP_LANG {
            get {
                return ResourceManager.GetString("STR_POPUP_LANG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Купить лицензию..
        /// </summary>
        internal static string STR_PURCHASE {
            get {
                return ResourceManager.GetString("STR_PURCHASE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любой символ.
        /// </summary>
        internal static string STR_REGEX_ANY {
            get {
                return ResourceManager.GetString("STR_REGEX_ANY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любой символ в наборе.
        /// </summary>
        internal static string STR_REGEX_ANY_IN_SET {
            get {
                return ResourceManager.GetString("STR_REGEX_ANY_IN_SET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любой символ, не входящий в набор.
        /// </summary>
        internal static string STR_REGEX_ANY_NOT_IN_SET {
            get {
                return ResourceManager.GetString("STR_REGEX_ANY_NOT_IN_SET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начало строки.
        /// </summary>
        internal static string STR_REGEX_BEGIN_LINE {
            get {
                return ResourceManager.GetString("STR_REGEX_BEGIN_LINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начало слова.
        /// </summary>
        internal static string STR_REGEX_BEGIN_WORD {
            get {
                return ResourceManager.GetString("STR_REGEX_BEGIN_WORD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Почтовый адрес.
        /// </summary>
        internal static string STR_REGEX_EMAIL {
            get {
                return ResourceManager.GetString("STR_REGEX_EMAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конец строки.
        /// </summary>
        internal static string STR_REGEX_END_LINE {
            get {
                return ResourceManager.GetString("STR_REGEX_END_LINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конец слова.
        /// </summary>
        internal static string STR_REGEX_END_WORD {
            get {
                return ResourceManager.GetString("STR_REGEX_END_WORD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HTML-ссылка.
        /// </summary>
        internal static string STR_REGEX_HREF {
            get {
                return ResourceManager.GetString("STR_REGEX_HREF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перевод строки.
        /// </summary>
        internal static string STR_REGEX_LINE_BREAK {
            get {
                return ResourceManager.GetString("STR_REGEX_LINE_BREAK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Одно или больше.
        /// </summary>
        internal static string STR_REGEX_ONE_MORE {
            get {
                return ResourceManager.GetString("STR_REGEX_ONE_MORE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Логическое ИЛИ.
        /// </summary>
        internal static string STR_REGEX_OR {
            get {
                return ResourceManager.GetString("STR_REGEX_OR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тэг HTML.
        /// </summary>
        internal static string STR_REGEX_TAG {
            get {
                return ResourceManager.GetString("STR_REGEX_TAG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любое количество.
        /// </summary>
        internal static string STR_REGEX_ZERO_MORE {
            get {
                return ResourceManager.GetString("STR_REGEX_ZERO_MORE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регулярные выражения.
        /// </summary>
        internal static string STR_REGULAR_EXPRESSIONS {
            get {
                return ResourceManager.GetString("STR_REGULAR_EXPRESSIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заменить.
        /// </summary>
        internal static string STR_REPLACE {
            get {
                return ResourceManager.GetString("STR_REPLACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Все.
        /// </summary>
        internal static string STR_REPLACE_ALL {
            get {
                return ResourceManager.GetString("STR_REPLACE_ALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на с.
        /// </summary>
        internal static string STR_REPLACE_FINDWHAT {
            get {
                return ResourceManager.GetString("STR_REPLACE_FINDWHAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этот вариант правила поиска и замены пока не реализован, попробуйте использовать другие варианты.
        /// </summary>
        internal static string STR_REPLACE_INVALID_ADV {
            get {
                return ResourceManager.GetString("STR_REPLACE_INVALID_ADV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Помеченным совпадением.
        /// </summary>
        internal static string STR_REPLACE_TAGGED {
            get {
                return ResourceManager.GetString("STR_REPLACE_TAGGED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На.
        /// </summary>
        internal static string STR_REPLACE_WITH {
            get {
                return ResourceManager.GetString("STR_REPLACE_WITH", resourceCulture);
            }
        }
        
        internal static string STR_REPLACEMENTS_LIST {
            get {
                return ResourceManager.GetString("STR_REPLACEMENTS_LIST", resourceCulture);
            }
        }
        
        internal static string STR_RIBBON_XML {
            get {
                return ResourceManager.GetString("STR_RIBBON_XML", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск текста/Шаблон поиска (необязательно).
        /// </summary>
        internal static string STR_RULES_FIND_WHAT {
            get {
                return ResourceManager.GetString("STR_RULES_FIND_WHAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Замена.
        /// </summary>
        internal static string STR_RULES_REPLACE_WITH {
            get {
                return ResourceManager.GetString("STR_RULES_REPLACE_WITH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список правил пуст. Нажмите кнопку Добавить для создания правил..
        /// </summary>
        internal static string STR_RULESLIST_EMPTY {
            get {
                return ResourceManager.GetString("STR_RULESLIST_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        internal static string STR_SAVE {
            get {
                return ResourceManager.GetString("STR_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Приложение для замены значений по комплексным правилам.
        /// </summary>
        internal static string STR_SCREEN_TIP {
            get {
                return ResourceManager.GetString("STR_SCREEN_TIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найти.
        /// </summary>
        internal static string STR_SEARCH_FOR {
            get {
                return ResourceManager.GetString("STR_SEARCH_FOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск не будет выполнен, пока список Замена не будет пустым.
        /// </summary>
        internal static string STR_SEARCH_ONLY_INFO {
            get {
                return ResourceManager.GetString("STR_SEARCH_ONLY_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор диапазона.
        /// </summary>
        internal static string STR_SELECT_RANGE {
            get {
                return ResourceManager.GetString("STR_SELECT_RANGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите папку, в которой будет выполнен поиск и замена..
        /// </summary>
        internal static string STR_SELECT_SCANFOLDER {
            get {
                return ResourceManager.GetString("STR_SELECT_SCANFOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рисунок.
        /// </summary>
        internal static string STR_SHAPE {
            get {
                return ResourceManager.GetString("STR_SHAPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рисунки.
        /// </summary>
        internal static string STR_SHAPES {
            get {
                return ResourceManager.GetString("STR_SHAPES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий лист.
        /// </summary>
        internal static string STR_SHEET {
            get {
                return ResourceManager.GetString("STR_SHEET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимый диапазон поиска и замены. Проверьте ячейку, указанную в адресе диапазона.
        /// </summary>
        internal static string STR_SOURCE_INVALID {
            get {
                return ResourceManager.GetString("STR_SOURCE_INVALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пометить все дочерние диапазоны.
        /// </summary>
        internal static string STR_SOURCESTREE_CHECK_CHILD {
            get {
                return ResourceManager.GetString("STR_SOURCESTREE_CHECK_CHILD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Убрать пометку со всех дочерних диапазонов.
        /// </summary>
        internal static string STR_SOURCESTREE_UNCHECK_CHILD {
            get {
                return ResourceManager.GetString("STR_SOURCESTREE_UNCHECK_CHILD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка....
        /// </summary>
        internal static string STR_START_PROG_MENU {
            get {
                return ResourceManager.GetString("STR_START_PROG_MENU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найдено {0} объектов.
        /// </summary>
        internal static string STR_STATUS_FOUND {
            get {
                return ResourceManager.GetString("STR_STATUS_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заменено {0} объектов.
        /// </summary>
        internal static string STR_STATUS_REPLACED {
            get {
                return ResourceManager.GetString("STR_STATUS_REPLACED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загружает файл экспортированных из MS Excel созданных правил в интерфейс MLS&amp;R для соответствующей замены содержимого ячеек или свойств документов в трех режимах обработки значений..
        /// </summary>
        internal static string STR_SUPER_TIP {
            get {
                return ResourceManager.GetString("STR_SUPER_TIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы используете эту программу в пробном или временном режиме. В режиме замены количество замен ограничено 3 совпадениями внутри одного диапазона. Приобретите лицензию, чтобы изменить ограничения режима замены..
        /// </summary>
        internal static string STR_TRIAL_LIMIT_WARN {
            get {
                return ResourceManager.GetString("STR_TRIAL_LIMIT_WARN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подъем.
        /// </summary>
        internal static string STR_UP {
            get {
                return ResourceManager.GetString("STR_UP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Если указано, пытаемся генерировать текст замены. Если не указано, находим только совпадения текста..
        /// </summary>
        internal static string STR_USE {
            get {
                return ResourceManager.GetString("STR_USE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значения.
        /// </summary>
        internal static string STR_VALUES {
            get {
                return ResourceManager.GetString("STR_VALUES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Замена прервана пользователем. Внимание: некоторые изменения в рабочих книгах не были сохранены! Пожалуйста, убедитесь, что все рабочие книги сохранены вручную..
        /// </summary>
        internal static string STR_WARN_BREAK_REPLACE {
            get {
                return ResourceManager.GetString("STR_WARN_BREAK_REPLACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск прерван пользователем..
        /// </summary>
        internal static string STR_WARN_BREAK_SEARCH {
            get {
                return ResourceManager.GetString("STR_WARN_BREAK_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Находящиеся в оргинальной папке копии открытых в Excel файлов, не будут обработаны..
        /// </summary>
        internal static string STR_WARN_COPY_OPENED {
            get {
                return ResourceManager.GetString("STR_WARN_COPY_OPENED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Файлы Excel скопированы в папки создания. Их найденные значения обновлены замененными значениями..
        /// </summary>
        internal static string STR_WARN_COPY_UPDATED {
            get {
                return ResourceManager.GetString("STR_WARN_COPY_UPDATED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В шаблоне поиска обнаружены символы трансформирования [ или ]. Они должны удерживаться в секции поиска шаблона в фигурных скобках..
        /// </summary>
        internal static string STR_WARN_REGEX_BRACES {
            get {
                return ResourceManager.GetString("STR_WARN_REGEX_BRACES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В шаблоне поиска обнаружены символы трансформирования ( или ). Совпадающие фрагменты, которые соответствуют указанному выражению, должны четко выделяться каждый позицией символам, то есть две круглые скобки должны лежать рядом..
        /// </summary>
        internal static string STR_WARN_REGEX_TAGGED {
            get {
                return ResourceManager.GetString("STR_WARN_REGEX_TAGGED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любой символ (?).
        /// </summary>
        internal static string STR_WILDCARD_ANY_CHAR {
            get {
                return ResourceManager.GetString("STR_WILDCARD_ANY_CHAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любое число (#).
        /// </summary>
        internal static string STR_WILDCARD_ANY_DIGIT {
            get {
                return ResourceManager.GetString("STR_WILDCARD_ANY_DIGIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любой символ в наборе ([]).
        /// </summary>
        internal static string STR_WILDCARD_ANY_IN_SET {
            get {
                return ResourceManager.GetString("STR_WILDCARD_ANY_IN_SET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любой символ, кроме входящего в набор ([!]).
        /// </summary>
        internal static string STR_WILDCARD_ANY_NOT_IN_SET {
            get {
                return ResourceManager.GetString("STR_WILDCARD_ANY_NOT_IN_SET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Любое количество знаков (*).
        /// </summary>
        internal static string STR_WILDCARD_ZERO_MORE {
            get {
                return ResourceManager.GetString("STR_WILDCARD_ZERO_MORE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Масковые символы.
        /// </summary>
        internal static string STR_WILDCARDS {
            get {
                return ResourceManager.GetString("STR_WILDCARDS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В пределах.
        /// </summary>
        internal static string STR_WITHIN {
            get {
                return ResourceManager.GetString("STR_WITHIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рабочая книга.
        /// </summary>
        internal static string STR_WORKBOOK {
            get {
                return ResourceManager.GetString("STR_WORKBOOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойство рабочей книги.
        /// </summary>
        internal static string STR_WORKBOOK_PROP {
            get {
                return ResourceManager.GetString("STR_WORKBOOK_PROP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойства рабочих книг.
        /// </summary>
        internal static string STR_WORKBOOK_PROPS {
            get {
                return ResourceManager.GetString("STR_WORKBOOK_PROPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Полное имя {0}.
        ///Искомое значение {1}.
        ///Совпадений {2}, последняя замена на {3}..
        /// </summary>
        internal static string STR_WORKDLG_ALREADY_REPLACED {
            get {
                return ResourceManager.GetString("STR_WORKDLG_ALREADY_REPLACED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойство рабочего листа.
        /// </summary>
        internal static string STR_WORKSHEET_PROP {
            get {
                return ResourceManager.GetString("STR_WORKSHEET_PROP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойства рабочих листов.
        /// </summary>
        internal static string STR_WORKSHEET_PROPS {
            get {
                return ResourceManager.GetString("STR_WORKSHEET_PROPS", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Workbook {
            get {
                object obj = ResourceManager.GetObject("Workbook", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
