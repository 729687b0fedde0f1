namespace Draviria.Storage.Resources {
    /// <summary>
    ///   定型どおりではないリソース クラスです。 文字列を検索したりといったように、
    ///   厳密に型指定されたリソースを処理できます。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが
    // ResGen または Visual Studio のようなツールを使用して作成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resource2012 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource2012() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Draviria.Storage.Resources.Resource2012", typeof(Resource2012).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、
        ///   すべての検索リソースの現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        
        internal static string ERR_CONFIGURATION_IS_NOT_SETUP {
            get {
                return ResourceManager.GetString("ERR_CONFIGURATION_IS_NOT_SETUP", resourceCulture);
            }
        }
        
        internal static string ERR_INVALID_JSON_OBJECT {
            get {
                return ResourceManager.GetString("ERR_INVALID_JSON_OBJECT", resourceCulture);
            }
        }
        
        internal static string ERR_MESSAGE_NOT_FOUND_2 {
            get {
                return ResourceManager.GetString("ERR_MESSAGE_NOT_FOUND_2", resourceCulture);
            }
        }
        
        internal static string ERR_MESSAGE_NOT_FOUND_3 {
            get {
                return ResourceManager.GetString("ERR_MESSAGE_NOT_FOUND_3", resourceCulture);
            }
        }
        
        internal static string ERR_REMOTE_SERVICE_1 {
            get {
                return ResourceManager.GetString("ERR_REMOTE_SERVICE_1", resourceCulture);
            }
        }
        
        internal static string ERR_SYSTEM_EXCEPTION_OCCURED_1 {
            get {
                return ResourceManager.GetString("ERR_SYSTEM_EXCEPTION_OCCURED_1", resourceCulture);
            }
        }
    }
}
