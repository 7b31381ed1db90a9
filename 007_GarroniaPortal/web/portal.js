// ポータルWebサーバの画面の共通処理。画面への引数はURLの#の後に key=value&... で渡される
var args = {};
location.hash.substring(1).split('&').forEach(function (pair) {
  var kv = pair.split('=');
  if (kv[0]) args[kv[0]] = decodeURIComponent(kv[1] || '');
});

// GarroniaWebでサインインし、ポータルWebサーバにランチャーの起動を依頼する
function signIn(params) {
  params.forLoginUrlRandomString = args.code;
  var body = Object.keys(params).map(function (k) { return encodeURIComponent(k) + '=' + encodeURIComponent(params[k]); }).join('&');
  fetch(args.login, { method: 'POST', headers: { 'Content-Type': 'application/x-www-form-urlencoded' }, body: body })
    .then(function (response) { return response.json(); })
    .then(function (result) {
      if (result.returnCode !== '0') {
        document.getElementById('message').textContent = result.message;
        return;
      }
      var info = result.loginInfo;
      location.href = '/nativeLogin/startLauncher?userId=' + encodeURIComponent(info.userId)
        + '&userKbn=' + encodeURIComponent(info.userKbn)
        + '&apSessionId=' + encodeURIComponent(info.apSessionId)
        + '&forLoginUrlRandomString=' + encodeURIComponent(args.code);
    })
    .catch(function () { location.href = 'error.html'; });
}

function submitLogin(form) {
  var params = {};
  Array.prototype.forEach.call(form.elements, function (e) { if (e.name) params[e.name] = e.value; });
  signIn(params);
  return false;
}

// 学年・クラスの一覧を表示し、選んだクラスのポータルを開く
function showClasses() {
  var list = document.getElementById('classes');
  JSON.parse(args.grades).forEach(function (grade) {
    grade['class'].forEach(function (c) {
      var a = document.createElement('a');
      a.href = args.forward + '&gradeId=' + encodeURIComponent(grade.id) + '&classId=' + encodeURIComponent(c.id);
      a.textContent = grade.name + ' ' + c.name;
      list.appendChild(document.createElement('li')).appendChild(a);
    });
  });
}

// 認証情報付きで起動された場合は自動でサインインする
if (args.auth) signIn({ authInfo: args.auth });
