// Stand-in for the game's native content library (not the original): lifecycle, persistence, settings,
// content loads from the server stand-in folder, JSON accessors, locale and strings, news, achievements,
// in-app purchases (always unpaid) and reports.
#include "jv.h"
#include <chrono>
#include <cstdlib>
#include <cstring>
#include <filesystem>
#include <fstream>
#include <random>

namespace fs = std::filesystem;

#ifndef JV_SERVER_DIR
#define JV_SERVER_DIR "server"
#endif

namespace jv {

static std::unique_ptr<State> state;
static Callbacks callbacks;
static bool listChanged = false;
struct InAppEvent { std::string inapp; int state; std::string message; };
static std::deque<InAppEvent> inAppQueue;
struct Load { std::string query; bool done = false; json* content = nullptr; int stamp = 0; };
static std::vector<Load> loads;
static std::deque<std::unique_ptr<json>> trees;   // content answers, valid until deinitialize
static std::map<std::string, json> stringTables;
static json emptyPrices = json::array();

Callbacks& CB() { return callbacks; }

char* dup(const std::string& s) {
    char* p = (char*)malloc(s.size() + 1);
    memcpy(p, s.c_str(), s.size() + 1);
    return p;
}

static std::string str(const char* s) { return s ? s : ""; }

bool readJson(const std::string& path, json& out) {
    std::ifstream f(path);
    if (!f) return false;
    out = json::parse(f, nullptr, false);
    return !out.is_discarded();
}

void writeJson(const std::string& path, const json& j) {
    std::string tmp = path + ".tmp";
    { std::ofstream f(tmp); f << j.dump(1); }
    std::error_code ec;
    fs::rename(tmp, path, ec);
}

void log(const std::string& msg) {
    if (callbacks.log) callbacks.log(("[JalteVio] " + msg).c_str());
}

void report(const std::string& line) {
    std::ofstream f(S().data + "/reports.log", std::ios::app);
    f << line << "\n";
}

void packListChanged() { listChanged = true; }

std::string urlPath(const std::string& url) {
    std::string s = url;
    if (s.rfind("file://", 0) == 0) s = s.substr(7);
    else if (s.find("://") != std::string::npos) {   // http://host/a/b.png -> a/b.png
        s = s.substr(s.find("://") + 3);
        size_t slash = s.find('/');
        s = slash == std::string::npos ? "" : s.substr(slash);
    }
    if (!s.empty() && s[0] == '/' && fs::is_regular_file(s)) return s;
    while (!s.empty() && s[0] == '/') s.erase(0, 1);
    return S().server + "/" + s;
}

std::string fileKey(const std::string& rel) { return S().data + "/" + rel; }

static std::string absDir(const char* env, const std::string& fallback) {
    const char* v = getenv(env);
    std::string d = v && *v ? v : fallback;
    std::error_code ec;
    fs::path p = fs::absolute(d, ec);
    return p.lexically_normal().string();
}

static std::string newIdentifier() {
    std::random_device rd;
    std::string id;
    for (int i = 0; i < 32; i++) id += "0123456789abcdef"[rd() % 16];
    return id;
}

static void loadState() {
    state.reset(new State());
    State& s = *state;
    s.data = absDir("JALTEVIO_DATA", "jaltevio_data");
    s.server = absDir("JALTEVIO_SERVER", JV_SERVER_DIR);
    while (s.data.size() > 1 && s.data.back() == '/') s.data.pop_back();
    while (s.server.size() > 1 && s.server.back() == '/') s.server.pop_back();
    std::error_code ec;
    fs::create_directories(s.data + "/pictures", ec);
    json j;
    if (readJson(s.data + "/settings.json", j) && j.is_object()) s.settings = j;
    if (readJson(s.data + "/profile.json", j) && j.is_object()) {
        s.locale = j.value("locale", "default");
        s.identifier = j.value("identifier", "");
        for (auto& v : j.value("news_viewed", json::array())) s.newsViewed.insert(v.get<int>());
        for (auto& v : j.value("news_readed", json::array())) s.newsReaded.insert(v.get<int>());
        for (auto& v : j.value("achievements", json::array())) s.achievements.insert(v.get<std::string>());
        for (auto& v : j.value("purchased", json::array())) s.purchased.insert(v.get<std::string>());
    }
    if (s.identifier.empty()) { s.identifier = newIdentifier(); saveProfile(); }
    if (!readJson(s.data + "/library.json", j) || !j.is_object()) {
        installBuiltinPacks();   // first run: the packs that come with the app
        saveLibrary();
        return;
    }
    s.nextPicture = j.value("next_picture", 1);
    s.nextSave = j.value("next_save", 1);
    s.seq = j.value("seq", 0L);
    s.inGameTime = j.value("in_game_time", 0.0);
    for (auto& p : j.value("packs", json::array())) {
        Pack k;
        k.id = p.value("id", 0); k.name = p.value("name", ""); k.icon = p.value("icon", "");
        k.total = p.value("total", 0); k.done = p.value("done", 0); k.failed = p.value("failed", false);
        k.isNew = p.value("is_new", false);
        k.active = !k.failed && k.done < k.total;   // a pause lasts for the session only: downloads go on
        s.packs[k.id] = k;
    }
    for (auto& p : j.value("pictures", json::array())) {
        Picture c;
        c.id = p.value("id", 0); c.pack = p.value("pack", 0); c.type = p.value("type", 1);
        c.file = p.value("file", ""); c.preview = p.value("preview", ""); c.identity = p.value("identity", "");
        s.pictures[c.id] = c;
    }
    for (auto& p : j.value("saves", json::array())) {
        Save v;
        v.id = p.value("id", 0); v.pic = p.value("picture", 0); v.rot = p.value("rotation", 0);
        v.shape = p.value("shape", 0); v.size = p.value("size", 0); v.time = p.value("time", 0.0);
        v.cp = p.value("preview_count", 0); v.cb = p.value("border_count", 0); v.seq = p.value("seq", 0L);
        v.active = p.value("active", false);
        for (auto& e : p.value("pieces", json::array()))
            v.pieces.push_back(Piece{e[0].get<int>(), e[1].get<int>(), e[2].get<int>(), e[3].get<double>(),
                                     e[4].get<double>(), e[5].get<int>(), e[6].get<int>()});
        s.saves[v.id] = v;
    }
    for (auto& p : j.value("completions", json::array()))
        s.completions.push_back(Completion{p.value("identity", ""), p.value("picture", 0), p.value("size", 0),
                                           p.value("rotation", 0), p.value("time", 0.0)});
}

State& S() {
    if (!state) loadState();
    return *state;
}

void saveLibrary() {
    State& s = S();
    json j = {{"next_picture", s.nextPicture}, {"next_save", s.nextSave}, {"seq", s.seq},
              {"in_game_time", s.inGameTime}};
    json packs = json::array(), pics = json::array(), saves = json::array(), done = json::array();
    for (auto& [id, k] : s.packs)
        packs.push_back({{"id", k.id}, {"name", k.name}, {"icon", k.icon}, {"total", k.total}, {"done", k.done},
                         {"failed", k.failed}, {"is_new", k.isNew}});
    for (auto& [id, c] : s.pictures)
        pics.push_back({{"id", c.id}, {"pack", c.pack}, {"type", c.type}, {"file", c.file},
                        {"preview", c.preview}, {"identity", c.identity}});
    for (auto& [id, v] : s.saves) {
        json pieces = json::array();
        for (auto& e : v.pieces) pieces.push_back({e.group, e.xg, e.yg, e.x, e.y, e.rot, e.flags});
        saves.push_back({{"id", v.id}, {"picture", v.pic}, {"rotation", v.rot}, {"shape", v.shape},
                         {"size", v.size}, {"time", v.time}, {"preview_count", v.cp}, {"border_count", v.cb},
                         {"seq", v.seq}, {"active", v.active}, {"pieces", pieces}});
    }
    for (auto& c : s.completions)
        done.push_back({{"identity", c.identity}, {"picture", c.pic}, {"size", c.size}, {"rotation", c.rot},
                        {"time", c.time}});
    j["packs"] = packs; j["pictures"] = pics; j["saves"] = saves; j["completions"] = done;
    writeJson(s.data + "/library.json", j);
}

void saveProfile() {
    State& s = S();
    json j = {{"locale", s.locale}, {"identifier", s.identifier}, {"news_viewed", s.newsViewed},
              {"news_readed", s.newsReaded}, {"achievements", s.achievements}, {"purchased", s.purchased}};
    writeJson(s.data + "/profile.json", j);
}

static void saveSettings() { writeJson(S().data + "/settings.json", S().settings); }

} // namespace jv

using namespace jv;

// ---- lifecycle ----
API void upjInitialize_1() { S(); }

API void upjInitialize_2(LogFn log, TextureFn texture, ActionFn memoryWarning, ActionFn adsRemoved,
                         ActionFn packListChanged) {
    S();
    callbacks.log = log; callbacks.texture = texture; callbacks.memoryWarning = memoryWarning;
    callbacks.adsRemoved = adsRemoved; callbacks.packListChanged = packListChanged;
}

API void upjInitializeInApps(InAppFn inApp) { callbacks.inApp = inApp; }

API void upjUpdate() {
    if (!state) return;
    mediaUpdate();
    for (size_t n = inAppQueue.size(); n > 0 && !inAppQueue.empty(); n--) {
        InAppEvent e = inAppQueue.front();
        inAppQueue.pop_front();
        if (callbacks.inApp) callbacks.inApp(e.inapp.c_str(), e.state, e.message.c_str());
    }
    if (listChanged) {
        listChanged = false;
        if (callbacks.packListChanged) callbacks.packListChanged();
    }
}

// Saves everything and forgets it: the next call (or upjInitialize_1) reads the files again.
API void upjDeinitialize() {
    if (state) { saveLibrary(); saveProfile(); saveSettings(); }
    mediaReset();
    state.reset();
    callbacks = Callbacks();
    inAppQueue.clear();
    loads.clear();
    trees.clear();
    stringTables.clear();
    listChanged = false;
}

API void upjApplicationWillEnterForeground() {}
API void stabilityManagerStep(const char*, const char*) {}
API const char* upjAppVersion() { return dup("1.0"); }
API const char* upjDeviceType() { return dup("phone"); }

API int upjGetStamp() {
    static const auto start = std::chrono::steady_clock::now();
    return (int)std::chrono::duration_cast<std::chrono::milliseconds>(std::chrono::steady_clock::now() - start).count();
}

API const char* upjGetIdentifier() { return dup(S().identifier); }
API void upjRegisterPushToken(const char* token) { report("action=register_push_token&token=" + str(token)); }
API int upjContactUs(const char* mail) { report("action=contact_us&mail=" + str(mail)); return 1; }
API void upjRateApplication() { report("action=rate_application"); }
API void upjSendGdprConsent(const char* content) { report(str(content)); }

// Deep-link parameters: nothing in the game sets them, so they read 0.
static std::map<std::string, int> links;
API int upjLinkGet(const char* name, int reset) {
    int v = links[str(name)];
    if (reset) links.erase(str(name));
    return v;
}

// ---- settings ----
API int upjSettingsGetBool(const char* name, int def) {
    auto& s = S().settings;
    auto it = s.find(str(name));
    if (it == s.end()) return def ? 1 : 0;
    if (it->is_boolean()) return it->get<bool>() ? 1 : 0;
    if (it->is_number()) return it->get<double>() != 0 ? 1 : 0;
    return def ? 1 : 0;
}
API void upjSettingsSetBool(const char* name, int value) { S().settings[str(name)] = value != 0; saveSettings(); }
API unsigned upjSettingsGetInt(const char* name, unsigned def) {
    auto& s = S().settings;
    auto it = s.find(str(name));
    if (it == s.end()) return def;
    if (it->is_number()) return (unsigned)it->get<long long>();
    if (it->is_boolean()) return it->get<bool>() ? 1 : 0;
    return def;
}
API void upjSettingsSetInt(const char* name, unsigned value) { S().settings[str(name)] = value; saveSettings(); }

// ---- content: "action=X&k=v" -> <server>/X.json, or X_<v>.json for the actions keyed by a parameter ----
static std::map<std::string, std::string> parseQuery(const std::string& q) {
    std::map<std::string, std::string> m;
    size_t pos = 0;
    while (pos <= q.size()) {
        size_t amp = q.find('&', pos);
        std::string part = q.substr(pos, amp == std::string::npos ? std::string::npos : amp - pos);
        size_t eq = part.find('=');
        if (!part.empty()) m[part.substr(0, eq)] = eq == std::string::npos ? "" : part.substr(eq + 1);
        if (amp == std::string::npos) break;
        pos = amp + 1;
    }
    return m;
}

static const std::map<std::string, std::string> keyParams = {
    {"PackListByCategory", "category_id"}, {"PackInfo", "id"}, {"gift_packs", "gift_code"}, {"offer", "offer_id"}};
static const std::set<std::string> reportActions = {"puzzle_completed", "deeplink", "fbinfo", "remove_pack"};

static std::string safeName(std::string s) {
    for (char& c : s)
        if (!(isalnum((unsigned char)c) || c == '-' || c == '_' || c == '.')) c = '_';
    if (s.find("..") != std::string::npos) s = "_";
    return s;
}

API void* upjContentLoad(const char* query, int /*cached*/, const char* /*scheme*/) {
    S();
    std::string q = str(query);
    std::string action = parseQuery(q)["action"];
    Load l;
    l.query = q;
    if (reportActions.count(action)) { report(q); l.done = true; }
    loads.push_back(l);
    return (void*)(intptr_t)loads.size();
}

API void* upjLoadGdprSettings(const char* query) { return upjContentLoad(query, 0, nullptr); }

API int upjContentState(void* handle, void** content, int* stamp) {
    size_t i = (size_t)(intptr_t)handle;
    if (i == 0 || i > loads.size()) { if (content) *content = nullptr; return 1; }
    Load& l = loads[i - 1];
    if (!l.done) {
        l.done = true;
        auto params = parseQuery(l.query);
        std::string action = params["action"], file = safeName(action);
        auto k = keyParams.find(action);
        if (k != keyParams.end()) file += "_" + safeName(params[k->second]);
        auto tree = std::make_unique<json>();
        if (readJson(S().server + "/" + file + ".json", *tree)) {
            l.content = tree.get();
            trees.push_back(std::move(tree));
            l.stamp = upjGetStamp();
        } else {
            log("no answer for " + l.query + " (" + file + ".json)");
        }
    }
    if (content) *content = l.content;
    if (stamp && l.content) *stamp = l.stamp;
    return 1;
}

// ---- JSON accessors over content nodes (NULL is a missing node) ----
static const json* J(void* p) { return (const json*)p; }
API int upjContentIsNull(void* p) { return !p || J(p)->is_null(); }
API int upjContentIsObject(void* p) { return p && J(p)->is_object(); }
API int upjContentIsArray(void* p) { return p && J(p)->is_array(); }
API int upjContentIsString(void* p) { return p && J(p)->is_string(); }
API void* upjContentChildName(void* p, const char* name) {
    if (!p || !J(p)->is_object() || !name) return nullptr;
    auto it = J(p)->find(name);
    return it == J(p)->end() ? nullptr : (void*)&*it;
}
API void* upjContentChildIndex(void* p, int index) {
    if (!p || !J(p)->is_array() || index < 0 || (size_t)index >= J(p)->size()) return nullptr;
    return (void*)&(*J(p))[index];
}
API int upjContentCount(void* p) { return p && (J(p)->is_array() || J(p)->is_object()) ? (int)J(p)->size() : 0; }
API const char* upjContentString(void* p) {
    if (!p || J(p)->is_null()) return dup("");
    if (J(p)->is_string()) return dup(J(p)->get<std::string>());
    return dup(J(p)->dump());
}
static long long number(void* p) {
    if (!p) return 0;
    const json& j = *J(p);
    if (j.is_number_float()) return (long long)j.get<double>();
    if (j.is_number()) return j.get<long long>();
    if (j.is_boolean()) return j.get<bool>() ? 1 : 0;
    if (j.is_string()) return atoll(j.get<std::string>().c_str());
    return 0;
}
API int upjContentInt(void* p) { return (int)number(p); }
API long long upjContentLong(void* p) { return number(p); }
API int upjContentBool(void* p) {
    if (p && J(p)->is_string()) { std::string s = J(p)->get<std::string>(); return s == "true" || s == "1"; }
    return number(p) != 0;
}

// ---- locale and strings: <server>/strings/<locale>.json, falling back to en, then to the key ----
static std::string displayLocale() { return S().locale == "default" ? "en" : S().locale; }

static const json& table(const std::string& locale) {
    auto it = stringTables.find(locale);
    if (it != stringTables.end()) return it->second;
    json j;
    if (!readJson(S().server + "/strings/" + safeName(locale) + ".json", j) || !j.is_object()) j = json::object();
    return stringTables[locale] = j;
}

API const char* upjGetCurrentLocale() { return dup(S().locale); }
API const char* upjGetDisplayLocale() { return dup(displayLocale()); }
API const char* upjSetCurrentLocale(const char* locale) {
    S().locale = str(locale).empty() ? "default" : str(locale);
    saveProfile();
    return dup(S().locale);
}
API const char* upjGetLocalizedString(const char* key) {
    std::string k = str(key);
    for (const std::string& loc : {displayLocale(), std::string("en")}) {
        const json& t = table(loc);
        auto it = t.find(k);
        if (it != t.end() && it->is_string()) return dup(it->get<std::string>());
    }
    return dup(k);
}

// ---- news ----
API void upjNewsEnumerateReaded(void (*cb)(int)) {
    std::vector<int> ids(S().newsReaded.begin(), S().newsReaded.end());
    for (int id : ids) cb(id);
}
API void upjNewsAddViewed(int id, int readed) {
    S().newsViewed.insert(id);
    if (readed) S().newsReaded.insert(id);
    saveProfile();
}

// ---- achievements ----
API int upjAchievementSubmit(const char* name) {
    if (!name || !S().achievements.insert(name).second) return 0;
    saveProfile();
    return 1;
}
API int upjAchievementIsCompleted(const char* name) { return name && S().achievements.count(name); }

// ---- in-app purchases: no store here, so nothing has a price and every buy fails ----
API void upjLoadInAppPrice(const char*, void (*cb)(void*), int) { if (cb) cb(&emptyPrices); }
API const char* upjGetInAppPrice(const char*) { return dup(""); }
API void* upjGetInAppPriceInfo(const char*) { return nullptr; }
API int upjInAppPurchased(const char* inapp) { return inapp && S().purchased.count(inapp); }
API int upjPurchasesCount() { return (int)S().purchased.size(); }
API void upjInAppBuy(const char* inapp) {
    std::string id = str(inapp);
    inAppQueue.push_back({id, 1, ""});
    inAppQueue.push_back({id, 4, "purchases are not available"});
    inAppQueue.push_back({id, 5, ""});
}
// Restore reports what was bought before; with nothing bought it reports nothing.
API void upjRestore() {
    for (auto& id : S().purchased) {
        inAppQueue.push_back({id, 2, "restored"});
        inAppQueue.push_back({id, 5, ""});
    }
}
// Test-only: marks an in-app item as bought (or not), as a store would after a payment.
API void upjTestSetInAppPurchased(const char* inapp, int purchased) {
    if (!inapp) return;
    if (purchased) S().purchased.insert(inapp); else S().purchased.erase(inapp);
    saveProfile();
}
