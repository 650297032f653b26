using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Resources;

// 高レベルのアセンブリ情報を制御するには、
// 以下の属性の値を修正します。
// アセンブリに関連付けられている情報を変更するには、
// 値を変更してください。
[assembly: AssemblyTitle("Title")]
[assembly: AssemblyDescription("Description")]
[assembly: AssemblyConfiguration("Configuration")]
[assembly: AssemblyCompany("CompanyName")]
[assembly: AssemblyProduct("Product")]
[assembly: AssemblyTrademark("Trademark")]
[assembly: AssemblyCulture("")]

[assembly: NeutralResourcesLanguage( "en" )]
[assembly: InternalsVisibleTo("TorreDor.Tests")]

// ComVisible を false に設定すると、その型はこのアセンブリ内で COM コンポーネントから
// 参照不可能になります。COM からこのアセンブリ内の型にアクセスする場合は、
// その型の ComVisible 属性を true に設定してください。
[assembly: ComVisible(false)]

// 次に示す GUID は、このプロジェクトが COM に公開される場合に、型ライブラリの ID になります
[assembly: Guid("dcf32f51-db54-40c1-93d0-c1bd4bc95ca8")]

// アセンブリのバージョン情報は次の 4 つの値で構成されています:
//
//      メジャー バージョン
//      マイナー バージョン 
//      ビルド番号
//      Revision
//
// すべての値を指定するか、下のように '*' を使ってビルド番号とレビジョン番号を
// 既定値にすることができます:
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
